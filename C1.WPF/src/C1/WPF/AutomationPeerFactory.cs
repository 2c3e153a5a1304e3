using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace C1.WPF
{
    /// <summary>
    /// Factory class for attempting to resolve missing AutomationPeers which are located in a separate assembly,
    /// so that app can load without binding errors if automation assembly has not been shipped / found.
    /// </summary>
    public static class AutomationPeerFactory
    {
        #region public

        /// <summary>
        /// Create the AutomationPeer instance for the specified owner type, by attempting to construct
        /// an partner AutomationPeer instance of type "C1.WPF.Automation.xxxxAutomationPeer", where xxxx
        /// is the specified owner type.
        /// </summary>
        /// <param name="peerOwner">The object for which to create an automation peer instance, commonly 'this'.</param>
        /// <param name="ownerType">Type of the owner object, eg. "typeof(MyControl)"</param>
        /// <returns>The automation peer, or null if it could not be created.</returns>
        public static AutomationPeer CreateAutomationPeer(object peerOwner, Type ownerType)
        {
            // Returns null whenever the peer assembly, the peer type or a matching constructor
            // cannot be found, so callers fall back to default automation behaviour.
            AutomationPeer peer = null;
            Type peerType = GetAutomationPeerType(peerOwner, ownerType);

            if (peerType != null)
            {
                try
                {
                    // Any failure while constructing the peer is swallowed; a type found without a
                    // one-argument constructor taking the owner yields null.
                    peer = Activator.CreateInstance(peerType, new object[] { peerOwner }) as AutomationPeer;
                }
                catch
                {
                }
            }

            return peer;
        }

        /// <summary>
        /// Create the AutomationPeer instance for the specified owner type, by attempting to construct
        /// an partner AutomationPeer instance of type "C1.WPF.Automation.xxxxAutomationPeer", where xxxx
        /// is the specified owner type.
        /// </summary>
        /// <param name="peerOwner">The object for which to create an automation peer instance, commonly 'this'.</param>
        /// <param name="ownerType">Type of the owner object, eg. "typeof(MyControl)"</param>
        /// <param name="owningSelectorControl">Selector or data presenter (eg. grid control) for which the automation peer is owned,
        /// i.e. the object which logically acts as the direct parent of the peerOwner item.</param>
        /// <returns>The automation peer, or null if it could not be created.</returns>
        public static AutomationPeer CreateAutomationPeer(object peerOwner, Type ownerType, Control owningSelectorControl)
        {
            AutomationPeer peer = null;
            Type peerType = GetAutomationPeerType(peerOwner, ownerType);

            if (peerType != null)
            {
                try
                {
                    // The peer type must expose a constructor taking the owner and the owning
                    // control in that order, or the result is null.
                    peer = Activator.CreateInstance(peerType, new object[] { peerOwner, owningSelectorControl }) as AutomationPeer;
                }
                catch
                {
                }
            }

            return peer;
        }

        #endregion public

        #region private

        private static Type GetAutomationPeerType(object peerOwner, Type ownerType)
        {
            // Reuses the version, culture and public key token of the owner's assembly and
            // replaces only the simple name, so the peer assembly must be built with the same
            // identity parts.
            string[] audit = ownerType.Assembly.FullName.Split(',');
            audit[0] = peerAssemblyName + ".4.6.2";
            // The load is attempted at most once per process; after a failed load every later call
            // returns null without retrying.
            if (!loadedIndependentPeerAssembly)
            {
                // Set before loading so a failing load is not repeated on each call.
                loadedIndependentPeerAssembly = true;
                string fullName = string.Join(", ", audit);

                try
                {
                    independentPeerAssembly = System.Reflection.Assembly.Load(fullName);
                }
                catch
                {
                    return null;
                }
            }

            if (independentPeerAssembly == null)
            {
                return null;
            }

            // The peer type is looked up by the owner's simple type name, so a control named C1Foo
            // needs a peer named C1.WPF.Automation.C1FooAutomationPeer.
            string peerTypeName = string.Format("{0}.{1}AutomationPeer", peerAssemblyNamespace, ownerType.Name);
            Type peerType = independentPeerAssembly.GetType(peerTypeName);

            return peerType;
        }

        private static System.Reflection.Assembly independentPeerAssembly = null;

        private static bool loadedIndependentPeerAssembly = false;

        private static string peerAssemblyNamespace = "C1.WPF.Automation";

        private static string peerAssemblyName = "C1.WPF.Automation";

        #endregion private
    }
}
