/*
 * Keeps a slot list of event listeners and broadcasts action and query messages to them in slot
 * order. Registering returns a 1-based slot number that unregistering needs. Unregistering nulls
 * the slot so other ids stay valid, and the next registration reuses the lowest empty slot.
 */
using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    public class CEventManager : IEventManager, IDisposable
    {
        /// <summary>
        /// Matches by the runtime type's simple name and returns the first match, or null if none
        /// matches.
        /// </summary>
        public IEventListener GetListener(string strClassId)
        {
            foreach (IEventListener oListener in lstListeners)
            {
                if (oListener != null && oListener.GetType().Name == strClassId)
                {
                    return oListener;
                }
            }
            return null;
        }

        public void InitiateActionMessage(EEventMessage.Enum enumMessage, params object[] aparamArgs)
        {
            for (int i = 0; i < lstListeners.Count; i++)
            {
                IEventListener oListener = lstListeners[i];
                if (oListener != null) oListener.ActionMessage(enumMessage, aparamArgs);
            }
        }

        /// <summary>
        /// Every listener gets the same bCancel and strError by reference, so each sees earlier
        /// changes; setting bCancel does not stop the loop.
        /// </summary>
        public void InitiateQueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, params object[] aparamArgs)
        {
            foreach (IEventListener oListener in lstListeners)
            {
                if (oListener != null) oListener.QueryMessage(enumMessage, ref bCancel, ref strError, aparamArgs);
            }
        }

        public void RegisterAsListener(IEventListener oListener, ref int iListenerId)
        {
            for (int i = 0; i < lstListeners.Count; i++)
            {
                if (lstListeners[i] == null)
                {
                    lstListeners[i] = oListener;
                    iListenerId = i + 1;
                    return;
                }
            }
            lstListeners.Add(oListener);
            iListenerId = lstListeners.Count;
        }

        /// <summary>
        /// Sets the caller's id to 0; an id of 0 passed here would index slot -1 and throw.
        /// </summary>
        public void UnregisterAsListener(ref int iListenerId)
        {
            lstListeners[iListenerId - 1] = null;
            iListenerId = 0;
        }

        private List<IEventListener> lstListeners = new List<IEventListener>();

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
