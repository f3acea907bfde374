/*
 * Groups shared string constants: labels for hook state, ringing, ring count, caller ID, dialled
 * number and duration, a comma-separated call-state list, and ENDString.
 */
namespace VelroMex
{
    class clsDefinition
    {
        
        public const string callStatus = "Idle,Busy,Ringing,Calling";
        public const string HookOff = "Off-hook";
        public const string HookOn = "On-hook";
        public const string Ringing = "Ringing";
        public const string RingingCount = "RingsCount";
        public const string CallerID = "CallerID";
        public const string ENDString = "EEE";
        public const string Dialling = "Dialed";
        public const string callTime = "Duration";
    }
}
