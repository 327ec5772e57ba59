/*
 * Keeps an ordered list of handlers for events of type T and calls each one, in attach order,
 * whenever Notify is given an event.
 */
using UnityEngine;

namespace Framework
{
   public class Subject<T>
    {
        public delegate void nFunc (T notifyEvent);
        public delegate void AttachFunc (nFunc func);
        public delegate void DetachFunc (nFunc func);

            private System.Collections.Generic.List<nFunc> m_attachedFunctions = new System.Collections.Generic.List<nFunc>();

        public Subject()
        {
        }

        public void Attach(nFunc func)
        {
            // Avoid double attach
            if (!m_attachedFunctions.Contains(func))
            {
                m_attachedFunctions.Add(func);
            }
        }
        public void Notify(T notifyEvent)
        {
            // Handlers must not Attach or Detach during Notify, because changing the list while
            // foreach walks it throws InvalidOperationException.
            foreach (nFunc eachFunction in m_attachedFunctions)
            {
                eachFunction(notifyEvent);
            }
        }
        public void Detach(nFunc func)
        {
            if (m_attachedFunctions.Contains(func))
            {
                m_attachedFunctions.Remove(func);
            }
        }
    };
}
