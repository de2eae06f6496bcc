using IR.Integration.Util;
using System;

namespace NxWitnessSDKCommon
{
    /// <summary>
    /// Send a camera to one of its presets.
    /// </summary>
    public class NxWitnessSDKCommonPtzCommandData : BaseCommand
    {
        public Guid CameraId { get; set; }

        public string PresetId { get; set; }
    }
}
