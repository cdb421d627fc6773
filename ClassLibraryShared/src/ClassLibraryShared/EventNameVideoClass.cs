/*
 * Defines integer codes for video-related events as compile-time constants, numbered zero to five,
 * with the base and track codes both zero.
 */
namespace ClassLibraryShared
{
    public class EventNameVideoClass
    {
        public const int VIDEO_EVENT_BASE = 0;
        public const int VIDEO_TRACK = 0;
        public const int VIDEO_EVENT_LED_HUE_SAT = 1;
        public const int VIDEO_EVENT_COLOR_VALUE = 2;
        public const int CONNECT_TRACKER = 3;
        public const int DISCONNECT_TRACKER = 4;
        public const int SEND_HSV_THRESHOLDS = 5;



    }
   

}
