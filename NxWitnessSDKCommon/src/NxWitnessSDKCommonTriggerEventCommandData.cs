using IR.Integration.Util;
using System;

namespace NxWitnessSDKCommon
{
    /// <summary>
    /// Raise a generic event on a recorder.
    /// </summary>
    public class NxWitnessSDKCommonTriggerEventCommandData : BaseCommand
    {
        public Guid RecorderId { get; set; }

        public string Source { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }
    }
}
