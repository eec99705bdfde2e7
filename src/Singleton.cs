using UnityEngine;

/// <summary>
/// Lazy scene singleton: finds the single T in the scene, or creates a GameObject carrying T when
/// none exists.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T _mInstance;
    
    protected static Singleton<T> mInstance
    {
        get
        {
            //does _instance exist?
            if (_mInstance == null)
            {
                // Runs only while no instance is cached, so the scene search happens once per
                // successful lookup.
                var objs = FindObjectsOfType(typeof(T)) as T[];
                
                //does a GameObject of type T exist (make sure you don't have 2 Managers in the scene)
                if (objs.Length > 0)
                {
                    // With duplicates, every copy is destroyed and nothing is cached, so this
                    // getter returns null and the next access searches again.
                    if (objs.Length == 1)
                    {
                        //if exists: then _instance belongs to 'objs[0]' the first element.
                        //we want only 1
                        //If _instance is null, get the reference of the ONLY T instance
                        _mInstance = objs[0];
                    }
                    else
                    {
                        //If there is more than one, return an error!
                        Debug.LogError("You have more than one " + typeof(T).Name + " in the scene. You only need 1, it's a singleton!");

                        //also DESTROY the copies
                        foreach (var o in objs)
                        {
                            Destroy(o.gameObject);
                        }
                    }   
                    
                }

                //if no GameObject of type T exists, simply create a new GameObject
                //of type T
                if (objs.Length <= 0)
                {
                    // Reached only when the scene holds no T; the new object is named after the
                    // type.
                    var instancego = new GameObject(typeof(T).Name, typeof(T));                    
                    _mInstance = instancego.GetComponent<T>();
                }
            }
            
            return _mInstance;
        }
        // The "as" cast stores null when the value is not a T.
        set { _mInstance = value as T; }
    }
}
