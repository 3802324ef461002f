/*
 * Sets up a C1Themes serializer with a fixed table of three designer info types and no support for
 * object references. The static constructor fills the table once, and every instance returns that
 * same table from the TypeInfoTable override.
 */
using System;
using C1.Win.C1Themes.Serialization;
using C1.Win.C1Themes.Utils;
using GardeRel.Classes;

namespace GardeRel
{
    public class DesignerSerializer : Serializer
    {
        #region Constructor

        protected static readonly TypeInfoTable s_TypeInfoTable;

        static DesignerSerializer()
        {
            s_TypeInfoTable = new TypeInfoTable();

            // Each entry pairs a type with a name and a factory that makes an empty instance.
            // ControlInfo is registered as "Control", not by its class name.
            s_TypeInfoTable.Register(typeof(ControlInfo), "Control",
                                     () => new ControlInfo());
            s_TypeInfoTable.Register(typeof(PreviewInfo), "PreviewInfo",
                                     () => new PreviewInfo());
            s_TypeInfoTable.Register(typeof(ThemeItemDesignerInfo), "ThemeItemDesignerInfo",
                                     () => new ThemeItemDesignerInfo());
        }

        #endregion

        #region Overrides

        protected override string GetReferencePath(object refValue)
        {
            // Both reference hooks throw NotSupportedException, so any value that the base
            // serializer treats as a reference makes the call fail.
            throw new NotSupportedException("References are not supported.");
        }

        protected override object GetReferenceValue(string refPath)
        {
            throw new NotSupportedException("References are not supported.");
        }

        public override TypeInfoTable TypeInfoTable
        {
            get
            {
                return s_TypeInfoTable;
            }
        }

        #endregion
    }
}
