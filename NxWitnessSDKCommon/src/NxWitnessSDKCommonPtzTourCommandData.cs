using IR.Integration.Util;
using System;

namespace NxWitnessSDKCommon
{
    /// <summary>
    /// Run one of a camera's PTZ tours.
    /// </summary>
    public class NxWitnessSDKCommonPtzTourCommandData : BaseCommand
    {
        public Guid CameraId { get; set; }

        public string TourId { get; set; }
    }
}
