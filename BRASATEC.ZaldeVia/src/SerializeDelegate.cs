/*
 * Wraps a delegate so that ISerializable formatting can store and rebuild it. GetObjectData writes
 * the delegate type, the method and a flag saying how the target was stored. The protected
 * constructor reads the same keys back, rebuilds the target and binds a new delegate of the stored
 * type.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Makes a delegate serializable, including a lambda whose compiler-made closure class is not: the delegate
    /// type, its method and its target are stored; a target of a non-serializable type is stored field by
    /// field and rebuilt on deserialization. The fields' values must themselves be serializable.
    /// </summary>
    [Serializable]
    public class SerializeDelegate : ISerializable
    {
        public Delegate Delegate { get; private set; }

        public SerializeDelegate(Delegate oDelegate)
        {
            Delegate = oDelegate;
        }

        /// <summary>
        /// The formatter calls this constructor, and the key names it reads must match those that
        /// GetObjectData writes.
        /// </summary>
        protected SerializeDelegate(SerializationInfo info, StreamingContext context)
        {
            var oDelegateType = (Type)info.GetValue("DelegateType", typeof(Type));
            var oMethod = (MethodInfo)info.GetValue("Method", typeof(MethodInfo));

            object oTarget = null;
            if (info.GetBoolean("TargetIsSerializable"))
            {
                oTarget = info.GetValue("Target", typeof(object));
            }
            else
            {
                var oTargetType = (Type)info.GetValue("TargetType", typeof(Type));
                if (oTargetType != null)
                {
                    // GetUninitializedObject creates the target without running any constructor,
                    // so the fields restored below are its whole state.
                    oTarget = FormatterServices.GetUninitializedObject(oTargetType);
                    foreach (FieldInfo oField in oTargetType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        oField.SetValue(oTarget, info.GetValue(oField.Name, oField.FieldType));
                    }
                }
            }

            // A static method is bound without a target, and an instance method is bound to the
            // target rebuilt above.
            Delegate = oMethod.IsStatic
                ? Delegate.CreateDelegate(oDelegateType, oMethod)
                : Delegate.CreateDelegate(oDelegateType, oTarget, oMethod);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DelegateType", Delegate.GetType());
            info.AddValue("Method", Delegate.Method);

            object oTarget = Delegate.Target;
            // A null target, as for a static method, counts as serializable and is stored as null.
            bool bSerializable = oTarget == null || oTarget.GetType().IsSerializable;
            info.AddValue("TargetIsSerializable", bSerializable);
            if (bSerializable)
            {
                info.AddValue("Target", oTarget);
            }
            else
            {
                Type oTargetType = oTarget.GetType();
                info.AddValue("TargetType", oTargetType);
                // Each instance field, public or not, is stored under its own name; the
                // constructor reads it back by the same name and field type.
                foreach (FieldInfo oField in oTargetType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    info.AddValue(oField.Name, oField.GetValue(oTarget));
                }
            }
        }
    }
}
