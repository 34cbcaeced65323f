/*
 * Recycles instances of one prefab. Create reactivates an idle pooled object or instantiates a new
 * child of the pool, and Dispose deactivates an object and returns it to the idle set. Two sets
 * track which objects are handed out and which are idle, and Awake must run first because it
 * builds them.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
namespace ObjectPooling
{
    public class ObjectPool : MonoBehaviour
    {
        public GameObject prefab;

        HashSet<GameObject> used;
        HashSet<GameObject> available;
        protected void Awake()
        {
            used = new HashSet<GameObject>();
            available = new HashSet<GameObject>();
        }
        public int ActiveObjects
        {
            get
            {
                return used.Count;
            }
        }
        public GameObject Create()
        {
            // Takes whichever idle object the set yields first, and returns straight away so the
            // loop does not continue over the changed set.
            foreach (GameObject g in available)
            {
                used.Add(g);
                available.Remove(g);
                g.SetActive(true);
                return g;
            }
            // A new instance is parented under the pool and keeps the prefab's own active state,
            // since only reused objects are activated here.
            GameObject created = Instantiate(prefab);
            created.transform.SetParent(transform);
            used.Add(created);
            return created;
        }
        public void Dispose(GameObject o)
        {
            if (used.Contains(o))
            {
                used.Remove(o);
                o.SetActive(false);
                available.Add(o);
            }
            else
            {
                // An object from another pool, or one already disposed, is only logged and left as
                // it is.
                Debug.LogError(o + " is not a part of this object pool! Only use Destroy to dispose objects yielded from Create!");
            }
        }
    }
}
