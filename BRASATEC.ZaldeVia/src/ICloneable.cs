using System;

namespace BRASATEC.ZaldeVia
{
    // cloneable/clone types require explicitly cast.
    // clone of generic class is object type in ICloneable

    // casting   E.g. : CValueList oNewList = (CValueList) oList.Clone();
    //           or : CValueList oNewList = oList.Clone() as CValueList;
    // E.g. : CValueList oNewList = oList.Clone(); // directly return CValueList type
    internal interface ICloneable<out T> : ICloneable
    {
        /// <summary>
        /// The new Clone returns T, so callers skip the cast that ICloneable.Clone needs.
        /// </summary>
        new T Clone();
    }
}
