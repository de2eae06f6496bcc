/*
 * Turns one PTZ request into a single recorder call chosen by the command: continuous moves first,
 * then focus, then preset and tour activation; any other command is only logged as a warning. The
 * reply is checked here, and an error code is rethrown with the recorder's text, leaving the
 * logging to the caller.
 */
using IR.Integration.Util;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using System;
using System.Collections.Generic;

namespace NxWitnessSDKCommon
{
    /// <summary>
    /// Sends the host's PTZ commands to the recorder: movements start at a fixed speed and stop at 0.
    /// </summary>
    public static class NxWitnessSDKCommonPTZController
    {
        private const double PtzSpeed = 0.5;

        // Direction of each continuous movement as (x, y, zoom).
        private static readonly Dictionary<PtzCommand, int[]> MoveDirections = new Dictionary<PtzCommand, int[]>
        {
            { PtzCommand.PanUp, new[] { 0, 1, 0 } }, { PtzCommand.PanUpRight, new[] { 1, 1, 0 } },
            { PtzCommand.PanRight, new[] { 1, 0, 0 } }, { PtzCommand.PanDownRight, new[] { 1, -1, 0 } },
            { PtzCommand.PanDown, new[] { 0, -1, 0 } }, { PtzCommand.PanDownLeft, new[] { -1, -1, 0 } },
            { PtzCommand.PanLeft, new[] { -1, 0, 0 } }, { PtzCommand.PanUpLeft, new[] { -1, 1, 0 } },
            { PtzCommand.ZoomIn, new[] { 0, 0, 1 } }, { PtzCommand.ZoomOut, new[] { 0, 0, -1 } },
        };

        // Focus direction: far (and to infinity) is positive, near negative.
        private static readonly Dictionary<PtzCommand, int> FocusDirections = new Dictionary<PtzCommand, int>
        {
            { PtzCommand.FocusToInfinity, 1 }, { PtzCommand.ManualFocusFar, 1 }, { PtzCommand.ManualFocusNear, -1 },
        };

        public static void SendPTZCommand(LoggingOracle oracle, RecorderConnectionDetails details, AdvancedCCTVPtzControlRequest request, NxWitnessSDKCommonRequestManager requestManager)
        {
            var cameraId = (Guid)request.DeviceInfo.DeviceId;
            // Example: PanUpRight with StartMovement true sends xSpeed 0.5, ySpeed 0.5, zSpeed 0;
            // the matching stop sends 0, 0, 0 whatever the direction.
            var speed = request.StartMovement ? PtzSpeed : 0;
            Reply reply;

            // Presets are activated at the fixed speed whether or not StartMovement is set; tours
            // take no speed.
            if (MoveDirections.TryGetValue(request.Command, out var move))
                reply = requestManager.ContinuousMove(cameraId, move[0] * speed, move[1] * speed, move[2] * speed);
            else if (FocusDirections.TryGetValue(request.Command, out var focus))
                reply = requestManager.ContinuousFocus(cameraId, focus * speed);
            else if (request.Command == PtzCommand.GotoPreset)
                reply = requestManager.ActivatePreset(cameraId, request.PresetIdentifier, PtzSpeed);
            else if (request.Command == PtzCommand.StartTour)
                reply = requestManager.ActivateTour(cameraId, request.PresetIdentifier);
            else
            {
                // Returning here means no reply is checked, so the caller sees no exception.
                oracle.WriteToLog(OracleLogItem.Level.Warning, string.Format(Strings.PtzCommandNotSentMessage, request.Command));
                return;
            }

            if (reply.error != Strings.NoError)
                throw new Exception(reply.errorString);
        }
    }
}
