// Stand-in for Saraff.Twain.DS: the TWAIN constants and the attributes a data source declares.
using System;

namespace Saraff.Twain.DS
{
    /// <summary>
    /// Imitates the Saraff.Twain.DS declarations that a TWAIN data source is built from. Enums hold
    /// the TWAIN numbers for capabilities, return and condition codes, and messages. The class
    /// attributes only store their constructor arguments, and the exception carries a return code
    /// and a condition code. The abstract capability recomputes its Value through GetValue on every
    /// read.
    /// </summary>
    public enum TwPC { Chunky, Planar }

    public enum TwPF { Chocolate, Vanilla }

    public enum TwPixelType { BW, Gray, RGB }

    public enum TwFF { Tiff = 0, Bmp = 2, Jfif = 4 }

    /// <summary>The capabilities a source answers, by their TWAIN numbers.</summary>
    public enum TwCap { XferCount = 0x0001, DeviceOnline = 0x100f, XResolution = 0x1118, YResolution = 0x1119, BitDepth = 0x112b }

    public enum TwRC { Success = 0, Failure = 1 }

    public enum TwCC { Success = 0, OperationError = 3, CapUnsupported = 13, SeqError = 11 }

    /// <summary>The messages a source sends to its application.</summary>
    public enum TwMSG { XferReady = 0x0101, CloseDSReq = 0x0102 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DevicePropertiesAttribute : Attribute
    {
        public DevicePropertiesAttribute(float physicalWidth, float physicalHeight, float xResolution, float yResolution)
        {
            PhysicalWidth = physicalWidth;
            PhysicalHeight = physicalHeight;
            XResolution = xResolution;
            YResolution = yResolution;
        }

        public float PhysicalWidth { get; }
        public float PhysicalHeight { get; }
        public float XResolution { get; }
        public float YResolution { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PlanarChunkyAttribute : Attribute
    {
        public PlanarChunkyAttribute(TwPC[] values) { Values = values; }

        public TwPC[] Values { get; }
        public TwPC DefaultValue { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PixelFlavorAttribute : Attribute
    {
        public PixelFlavorAttribute(TwPF[] values) { Values = values; }

        public TwPF[] Values { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PixelTypeAttribute : Attribute
    {
        public PixelTypeAttribute(TwPixelType[] values) { Values = values; }

        public TwPixelType[] Values { get; }
        public TwPixelType DefaultValue { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XferMechAttribute : Attribute
    {
        /// <summary>Whether file transfers are offered beside the native one.</summary>
        public bool File { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MemXferBufferSizeAttribute : Attribute
    {
        public MemXferBufferSizeAttribute(uint size) { Size = size; }

        public uint Size { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ImageFileFormatAttribute : Attribute
    {
        public ImageFileFormatAttribute(TwFF[] values) { Values = values; }

        public TwFF[] Values { get; }
    }

    /// <summary>A capability the source answers, by its class (a DataSourceCapability).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CapabilityAttribute : Attribute
    {
        public CapabilityAttribute(Type type) { Type = type; }

        public Type Type { get; }
    }

    public class DataSourceException : Exception
    {
        public DataSourceException(TwRC returnCode, TwCC conditionCode, string message) : base(message)
        {
            ReturnCode = returnCode;
            ConditionCode = conditionCode;
        }

        public TwRC ReturnCode { get; }
        public TwCC ConditionCode { get; }
    }
}

namespace Saraff.Twain.DS.Capabilities
{
    /// <summary>A capability of a source; its value may follow the source's attributes.</summary>
    public abstract class DataSourceCapability
    {
        protected DataSourceCapability(TwCap capability)
        {
            Capability = capability;
        }

        public TwCap Capability { get; }

        /// <summary>The source that answers with this capability.</summary>
        public DataSource DataSource { get; internal set; }

        public object Value => GetValue();

        protected abstract object GetValue();
    }
}
