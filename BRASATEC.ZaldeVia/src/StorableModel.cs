using System;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Base of the study models that are written to the study file (Save/Load, each model writing
    /// its own version line first), kept in binary serialization (GetObjectData and a
    /// serialization constructor in the derived class) and copied with Clone.
    /// </summary>
    [Serializable]
    public abstract class StorableModel<T> : IPersistant, ICloneable<T>, ISerializable
    {
        protected StorableModel()
        {
        }

        /// <summary>
        /// Reads the model back in the order Save wrote it. A model whose section can only be read
        /// with context from its owner (for example an exercise id) declares its own Load overload
        /// and leaves this one, which refuses the read.
        /// </summary>
        public virtual void Load(CStudyFile oStudyFile)
        {
            throw new InvalidOperationException(string.Format(
                "A {0} is read from the study file only through its owner.", typeof(T).Name));
        }

        public abstract void Save(CStudyFile oStudyFile);

        public abstract void GetObjectData(SerializationInfo info, StreamingContext context);

        public abstract T Clone();

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
