/*
 * Reads the drawing-wide cable bridging settings from the root collection's attributes. Each
 * getter passes a name and a default to ExtraData.GetRootDrawObjectAttribute and converts the
 * result to its type. Enum settings are stored as integers and cast back, so the enum values below
 * are the stored form.
 */
using System;

namespace Renvizo.Drawing
{
    /// <summary>
    /// A cable's path. How crossings are bridged is set for the whole drawing by the "_cb_"
    /// attributes on the root collection.
    /// </summary>
    [Serializable]
    public class BridgedPolyLineDrawObject : PolyLineDrawObject
    {
        /// <summary>
        /// The numbers of these three enums are what the "_cb_" attributes hold, so changing them
        /// would change how saved values are read.
        /// </summary>
        public enum BridgeDirection
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum BridgeOrientation
        {
            BelowOrLeft = 0,
            AboveOrRight = 1
        }

        public enum BridgeStyle
        {
            GapOver = 0,
            Bridge = 1
        }

        public static bool GetCableBridgingEnabledFromRoot(DrawObjectCollection root)
        {
            // Defaults to false, so bridging is off unless the root's attribute says otherwise.
            return Convert.ToBoolean(ExtraData.GetRootDrawObjectAttribute(root, "_cb_CableBridgingEnabled", false, false));
        }

        public static float GetCableBridgeDiameterFromRoot(DrawObjectCollection root)
        {
            // The default diameter is 25.
            return Convert.ToSingle(ExtraData.GetRootDrawObjectAttribute(root, "_cb_CableBridgeDiameter", 25F, false));
        }

        public static BridgeDirection GetCableBridgeDirectionFromRoot(DrawObjectCollection root)
        {
            // The stored integer is cast straight to the enum. With no attribute, the default is
            // 0, Horizontal.
            return (BridgeDirection)Convert.ToInt32(ExtraData.GetRootDrawObjectAttribute(root, "_cb_CableBridgeDirection", (int)BridgeDirection.Horizontal, false));
        }

        public static float GetCableBridgingCoalesceDistanceFromRoot(DrawObjectCollection root)
        {
            // The default coalesce distance is 50.
            return Convert.ToSingle(ExtraData.GetRootDrawObjectAttribute(root, "_cb_CableBridgingCoalesceDistance", 50F, false));
        }

        public static BridgeOrientation GetCableBridgeOrientationFromRoot(DrawObjectCollection root)
        {
            // With no attribute, the default is 0, BelowOrLeft.
            return (BridgeOrientation)Convert.ToInt32(ExtraData.GetRootDrawObjectAttribute(root, "_cb_CableBridgeOrientation", (int)BridgeOrientation.BelowOrLeft, false));
        }

        public static BridgeStyle GetCableBridgeStyleFromRoot(DrawObjectCollection root)
        {
            // With no attribute, the default is 0, GapOver.
            return (BridgeStyle)Convert.ToInt32(ExtraData.GetRootDrawObjectAttribute(root, "_cb_CableBridgeStyle", (int)BridgeStyle.GapOver, false));
        }
    }
}
