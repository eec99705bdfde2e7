/*
 * Unity component that only logs: outside the Editor, opening the store does nothing; in the
 * Editor, and when the store closes, it writes a message.
 */
using UnityEngine;

public class AppstoreHandler : MonoBehaviour
{
    public void openAppInStore(string appID)
    {
    	if(!Application.isEditor)
    	{

    	}
    	else
    	{
    		Debug.Log("AppstoreHandler:: Cannot open Appstore in Editor.");
    	}
    }

    public void appstoreClosed()
    {
    	Debug.Log("AppstoreHandler:: Appstore closed.");
    }
}
