using System.Reflection;
using Saraff.Twain.DS;
using Saraff.Twain.DS.Capabilities;

namespace ValnoTro.Capabilities
{
    /// <summary>
    /// The capabilities MIVERELDataSource declares; their values follow the source's attributes.
    /// </summary>
    public sealed class DeviceOnlineDataSourceCapability : DataSourceCapability
    {
        public DeviceOnlineDataSourceCapability() : base(TwCap.DeviceOnline) { }

        protected override object GetValue() => true;
    }

    public sealed class XResolutionDataSourceCapability : DataSourceCapability
    {
        public XResolutionDataSourceCapability() : base(TwCap.XResolution) { }

        protected override object GetValue() => DataSource.GetType().GetCustomAttribute<DevicePropertiesAttribute>().XResolution;
    }

    public sealed class YResolutionDataSourceCapability : DataSourceCapability
    {
        public YResolutionDataSourceCapability() : base(TwCap.YResolution) { }

        protected override object GetValue() => DataSource.GetType().GetCustomAttribute<DevicePropertiesAttribute>().YResolution;
    }

    /// <summary>Bits a pixel of the source's pixel type: 1 for BW, 8 for Gray, 24 for RGB.</summary>
    public sealed class BitDepthDataSourceCapability : DataSourceCapability
    {
        public BitDepthDataSourceCapability() : base(TwCap.BitDepth) { }

        protected override object GetValue()
        {
            TwPixelType type = DataSource.GetType().GetCustomAttribute<PixelTypeAttribute>().DefaultValue;
            return type == TwPixelType.RGB ? 24 : type == TwPixelType.Gray ? 8 : 1;
        }
    }

    /// <summary>-1: the source transfers as many images as it has.</summary>
    public sealed class FeederXferCountDataSourceCapability : DataSourceCapability
    {
        public FeederXferCountDataSourceCapability() : base(TwCap.XferCount) { }

        protected override object GetValue() => -1;
    }
}
