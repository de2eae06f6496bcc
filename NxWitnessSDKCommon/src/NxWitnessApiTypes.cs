using System;
using System.Collections.Generic;

namespace NxWitnessSDKCommon
{
    public class Camera
    {
        public Camera()
        {
        }

        public List<AdditionalParameter> addParams { get; set; }

        public bool audioEnabled { get; set; }

        public string backupType { get; set; }

        public bool controlEnabled { get; set; }

        public string dewarpingParams { get; set; }

        public bool disableDualStreaming { get; set; }

        public string failoverPriority { get; set; }

        public string groupId { get; set; }

        public string groupName { get; set; }

        public Guid id { get; set; }

        public bool licenseUsed { get; set; }

        public string logicalId { get; set; }

        public string mac { get; set; }

        public bool manuallyAdded { get; set; }

        public int maxArchiveDays { get; set; }

        public int minArchiveDays { get; set; }

        public string model { get; set; }

        public string motionMask { get; set; }

        public string motionType { get; set; }

        public string name { get; set; }

        public Guid parentId { get; set; }

        public string physicalId { get; set; }

        public Guid preferredServerId { get; set; }

        public int recordAfterMotionSec { get; set; }

        public int recordBeforeMotionSec { get; set; }

        public bool scheduleEnabled { get; set; }

        public List<ScheduleTask> scheduleTasks { get; set; }

        public Status status { get; set; }

        public string statusFlags { get; set; }

        public Guid typeId { get; set; }

        public string url { get; set; }

        public string userDefinedGroupName { get; set; }

        public string vendor { get; set; }
    }
}
namespace NxWitnessSDKCommon
{
    public class ScheduleTask
    {
        public ScheduleTask()
        {
        }

        public int bitrateKbps { get; set; }

        public int dayOfWeek { get; set; }

        public long endTime { get; set; }

        public int fps { get; set; }

        public string recordingType { get; set; }

        public long startTime { get; set; }

        public string streamQuality { get; set; }
    }
}
namespace NxWitnessSDKCommon
{
    public class CameraState
    {
        public CameraState()
        {
        }

        public Guid id { get; set; }

        public Status status { get; set; }
    }
}
namespace NxWitnessSDKCommon
{
    public class PresetResponse
    {
        private string errorValue;
        private string errorStringValue;
        private List<Preset> presetsValue;

        public PresetResponse()
        {
        }

        public string error
        {
            get
            {
                return errorValue;
            }
            set
            {
                errorValue = value;
            }
        }
        public string errorString
        {
            get
            {
                return errorStringValue;
            }
            set
            {
                errorStringValue = value;
            }
        }
        [Newtonsoft.Json.JsonProperty("reply")]
        public List<Preset> presets
        {
            get
            {
                return presetsValue;
            }
            set
            {
                presetsValue = value;
            }
        }
    }
}
namespace NxWitnessSDKCommon
{
    public class Preset
    {
        private Guid idValue;
        private string nameValue;

        public Preset()
        {
        }

        public Guid id
        {
            get
            {
                return idValue;
            }
            set
            {
                idValue = value;
            }
        }
        public string name
        {
            get
            {
                return nameValue;
            }
            set
            {
                nameValue = value;
            }
        }
    }
}
namespace NxWitnessSDKCommon
{
	public class Server
	{
		public Server ()
		{
		}

		public List<AdditionalParameter> addParams { get; set; }

		public bool allowAutoRedundancy { get; set; }

		public string authKey { get; set; }

		public long backupBitrate { get; set; }

		public string backupDaysOfTheWeek { get; set; }

		public int backupDuration { get; set; }

		public int backupStart { get; set; }

		public string backupType { get; set; }

		public string flags { get; set; }

		public Guid id { get; set; }

		public uint maxCameras { get; set; }

		public Guid metadataStorageId { get; set; }

		public string name { get; set; }

		public string networkAddresses { get; set; }

		public string osInfo { get; set; }

		public Guid parentId { get; set; }

		public string status { get; set; }

		public List<Storage> storages { get; set; }

		public string systemInfo { get; set; }

		public Guid typeId { get; set; }

		public string url { get; set; }

		public string version { get; set; }
	}
}
namespace NxWitnessSDKCommon
{
	public class AdditionalParameter
	{
		public AdditionalParameter ()
		{
		}

		public string name { get; set; }

		public string value { get; set; }
	}
}
namespace NxWitnessSDKCommon
{
	public class Storage
	{
		public Storage ()
		{
		}

		public List<AdditionalParameter> addParams { get; set; }

		public string id { get; set; }

		public bool isBackup { get; set; }

		public string name { get; set; }

		public Guid parentId { get; set; }

		public ulong spaceLimit { get; set; }

		public string storageType { get; set; }

		public Guid typeId { get; set; }

		public string url { get; set; }

		public bool useForWriting { get; set; }
	}
}
namespace NxWitnessSDKCommon
{
    public class EventReply
    {
        public EventReply()
        {
        }

        public string error { get; set; }

        public string errorString { get; set; }

        [Newtonsoft.Json.JsonProperty("reply")]
        public List<LogEntry> events { get; set; }
    }
}
namespace NxWitnessSDKCommon
{
    public class LogEntry
    {
        public LogEntry()
        {
        }

        public ActionParams actionParams { get; set; }

        public ActionType actionType { get; set; }

        public long aggragationCount { get; set; }

        public Guid businessRuleId { get; set; }

        public EventParams eventParams { get; set; }

        public long flags { get; set; }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            LogEntry p = obj as LogEntry;
            if (p == null)
            {
                return false;
            }

            return (actionType == p.actionType) && (businessRuleId == p.businessRuleId) && (eventParams.Equals(p.eventParams));
        }

        public override int GetHashCode()
        {
            return (actionType.GetHashCode() + businessRuleId.GetHashCode() + (eventParams == null ? 0 : eventParams.GetHashCode()));
        }
    }
}
namespace NxWitnessSDKCommon
{
    public class ActionParams
    {
        public ActionParams()
        {
        }

        public bool allUsers { get; set; }

        public string authType { get; set; }

        public long durationMs { get; set; }

        public bool forced { get; set; }

        public int fps { get; set; }

        public bool needConfirmation { get; set; }

        public bool playToClient { get; set; }

        public long recordAfter { get; set; }

        public long recordBeforeMs { get; set; }

        public string requestType { get; set; }

        public string streamQuality { get; set; }

        public bool useSource { get; set; }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            ActionParams p = obj as ActionParams;
            if (p == null)
            {
                return false;
            }

            return (allUsers == p.allUsers) &&
                (authType == p.authType) &&
                (durationMs == p.durationMs) &&
                (forced == p.forced) &&
                (fps == p.fps) &&
                (needConfirmation == p.needConfirmation) &&
                (playToClient == p.playToClient) &&
                (recordAfter == p.recordAfter) &&
                (recordBeforeMs == p.recordBeforeMs) &&
                (requestType == p.requestType) &&
                (streamQuality == p.streamQuality) &&
                (useSource == p.useSource);
        }

        public override int GetHashCode()
        {
            return (allUsers.GetHashCode() + (authType == null ? 0 : authType.GetHashCode()) + durationMs.GetHashCode() + needConfirmation.GetHashCode() + (requestType == null ? 0 : requestType.GetHashCode()) + useSource.GetHashCode());
        }
    }
}
namespace NxWitnessSDKCommon
{
    public class EventParams
    {
        public EventParams()
        {
        }

        public string caption { get; set; }

        public string description { get; set; }

        public Guid eventResourceId { get; set; }

        public long eventTimestampUsec { get; set; }

        public EventType eventType { get; set; }

        public Metadata metadata { get; set; }

        public bool omitDbLogging { get; set; }

        public ReasonCode reasonCode { get; set; }

        public Guid sourceServerId { get; set; }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            EventParams p = obj as EventParams;
            if (p == null)
            {
                return false;
            }

            return (eventResourceId == p.eventResourceId) && (eventTimestampUsec == p.eventTimestampUsec) && (eventType == p.eventType) && (reasonCode == p.reasonCode) && (sourceServerId == p.sourceServerId);
        }

        public override int GetHashCode()
        {
            return (eventResourceId.GetHashCode() + eventTimestampUsec.GetHashCode() + eventType.GetHashCode() + reasonCode.GetHashCode() + sourceServerId.GetHashCode());
        }
    }
}
namespace NxWitnessSDKCommon
{
    public class Metadata
    {
        public Metadata()
        {
        }

        public bool allUsers { get; set; }

        public int level { get; set; }
    }
}
namespace NxWitnessSDKCommon
{
    public class Reply
    {
        public Reply()
        {
        }

        public string error { get; set; }

        public string errorString { get; set; }

        public string reply { get; set; }

    }
}
namespace NxWitnessSDKCommon
{
    public class TourResponse
	{
		private string errorValue;
		private string errorStringValue;
		private List<Tour> toursValue;

		public TourResponse ()
		{
		}

		public string error
		{
			get
			{
				return errorValue;
			}
			set
			{
				errorValue=value;
			}
		}
		public string errorString
		{
			get
			{
				return errorStringValue;
			}
			set
			{
				errorStringValue=value;
			}
		}
		[Newtonsoft.Json.JsonProperty("reply")]
		public List<Tour> tours
		{
			get
			{
				return toursValue;
			}
			set
			{
				toursValue=value;
			}
		}
	}
}
namespace NxWitnessSDKCommon
{
    public class Tour
	{
		private Guid idValue;
		private string nameValue;
		private List<Spot> spotsValue;

		public Tour ()
		{
		}

		public Guid id
		{
			get
			{
				return idValue;
			}
			set
			{
				idValue=value;
			}
		}

		public string name
		{
			get
			{
				return nameValue;
			}
			set
			{
				nameValue=value;
			}
		}

		public List<Spot> spots
		{
			get
			{
				return spotsValue;
			}
			set
			{
				spotsValue=value;
			}
		}
	}
}
namespace NxWitnessSDKCommon
{
    public class Spot
	{
		private Guid presetIdValue;
		private double speedValue;
		private int stayTimeValue;

		public Spot ()
		{
		}

		public Guid presetId
		{
			get
			{
				return presetIdValue;
			}
			set
			{
				presetIdValue=value;
			}
		}

		public double speed
		{
			get
			{
				return speedValue;
			}
			set
			{
				speedValue=value;
			}
		}

		public int stayTime
		{
			get
			{
				return stayTimeValue;
			}
			set
			{
				stayTimeValue=value;
			}
		}
	}
}
