// Stand-in for the RTS camera plugin (RTSCam): the namespace only. src imports it (EncounterManager) but uses nothing from it; the type name is a placeholder.
namespace RTSCam
{
    public static class RTSCamera { }
}
