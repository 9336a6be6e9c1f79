/*
 * Base classes for IManageObject with an empty Initialize. The MonoBehaviour variant destroys its
 * own GameObject on UnInitialize; the plain variant does nothing.
 */
using UnityEngine;

namespace Assets.Scripts.ManageObject
{
    public abstract class ManageObjectBehaviour : MonoBehaviour, IManageObject
    {
        public virtual void Initialize()
        {
        }

        public virtual void UnInitialize()
        {
            // DestroyImmediate removes the object right away instead of at the end of the frame.
            DestroyImmediate(gameObject);
        }
    }

    public abstract class SimpleManageObject : IManageObject
    {
        public virtual void Initialize()
        {
        }

        public virtual void UnInitialize()
        {
        }
    }
}
