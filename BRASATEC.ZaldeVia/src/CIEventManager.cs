using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Receives event messages.
    /// </summary>
    public interface IEventListener
    {
        /// <summary>Handles an action message.</summary>
        void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs);

        /// <summary>Handles a query message.</summary>
        void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs);

        /// <summary>Registers the listener.</summary>
        void Register();

        /// <summary>Unregisters the listener.</summary>
        void Unregister();
    }

    /// <summary>
    /// Distributes event messages to listeners.
    /// </summary>
    public interface IEventManager
    {
        /// <summary>Gets a listener by its class ID.</summary>
        IEventListener GetListener(string strClassId);

        /// <summary>Sends an action message to all listeners.</summary>
        void InitiateActionMessage(EEventMessage.Enum enumMessage, params object[] aparamArgs);

        /// <summary>Sends a query message to all listeners.</summary>
        void InitiateQueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, params object[] aparamArgs);

        /// <summary>Registers a listener.</summary>
        void RegisterAsListener(IEventListener oListener, ref int lListenerId);

        /// <summary>Unregisters a listener.</summary>
        void UnregisterAsListener(ref int lListenerId);
    }
}
