/*
 * Tests for CEventManager. RegisterAsListener writes the listener's id into a ref int, and
 * UnregisterAsListener takes that id back by ref; the tests expect the id to be reset to 0. The
 * first test checks that action and query messages reach only listeners that are still registered,
 * and that a query listener can set the caller's cancel flag. The second test checks that a
 * listener leaving in the middle of a broadcast does not stop the listeners after it.
 */
using System.Collections.Generic;
using BRASATEC.ZaldeVia;
using Xunit;

// The tests share the program's singletons (CGlobalVariables) and its settings files.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaldeVia.Tests
{
    public class EventManagerTests
    {
        /// <summary>
        /// Records every action message it receives and cancels every query, so the test can see
        /// exactly which listener was reached.
        /// </summary>
        private class Listener : IEventListener
        {
            public readonly List<EEventMessage.Enum> Received = new List<EEventMessage.Enum>();
            public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs) { Received.Add(enumMessage); }
            /// <summary>
            /// Setting bCancel is the only way the query's arrival shows, through the caller's
            /// cancel variable.
            /// </summary>
            public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs) { bCancel = true; }
            public void Register() { }
            public void Unregister() { }
        }

        [Fact]
        public void BroadcastReachesRegisteredListenersOnly()
        {
            var manager = new CEventManager();
            var first = new Listener();
            var second = new Listener();
            // Both ids start at 0 and are filled in by the ref argument of RegisterAsListener.
            int firstId = 0, secondId = 0;
            manager.RegisterAsListener(first, ref firstId);
            manager.RegisterAsListener(second, ref secondId);
            // Unregistered before any message is sent, so it must receive nothing and its id must
            // be back at 0.
            manager.UnregisterAsListener(ref secondId);

            manager.InitiateActionMessage(EEventMessage.Enum.CLOSE_STUDY);
            bool cancel = false; string error = "";
            // Only first is still registered, so cancel turning true can only come from first.
            manager.InitiateQueryMessage(EEventMessage.Enum.CLOSE_STUDY, ref cancel, ref error);

            Assert.Equal(EEventMessage.Enum.CLOSE_STUDY, Assert.Single(first.Received));
            Assert.Empty(second.Received);
            Assert.True(cancel);
            Assert.Equal(0, secondId);
        }

        /// <summary>
        /// Unregisters itself from inside ActionMessage, using the id it got at registration, so
        /// the manager's listeners change while it is broadcasting to them.
        /// </summary>
        private class LeavingListener : IEventListener
        {
            public CEventManager Manager;
            public int Id;
            public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs) { Manager.UnregisterAsListener(ref Id); }
            public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs) { }
            public void Register() { }
            public void Unregister() { }
        }

        /// <summary>
        /// A listener that unregisters itself while handling a broadcast, as a closing window does;
        /// the listeners after it still get the message.
        /// </summary>
        [Fact]
        public void ListenerLeavingDuringBroadcastDoesNotStopTheOthers()
        {
            var manager = new CEventManager();
            var leaving = new LeavingListener { Manager = manager };
            var later = new Listener();
            int laterId = 0;
            // leaving.Id is passed by ref, so the manager's id lands in the field that
            // ActionMessage later hands back.
            manager.RegisterAsListener(leaving, ref leaving.Id);
            manager.RegisterAsListener(later, ref laterId);

            manager.InitiateActionMessage(EEventMessage.Enum.CLOSE_STUDY);

            Assert.Equal(EEventMessage.Enum.CLOSE_STUDY, Assert.Single(later.Received));
            // An Id of 0 shows the self-unregister took effect during the broadcast.
            Assert.Equal(0, leaving.Id);
        }
    }
}
