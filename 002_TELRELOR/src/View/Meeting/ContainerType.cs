/*
 * Meeting control kinds, numbered from 0 in declared order, so ShowUsers is 0 and Null is 12.
 */
namespace TELRELOR.View.Meeting
{
    public enum ContainerType
    {
        ShowUsers,
        ShowGroupChat,
        MuteCamera,
        Speaker,
        Microphone,
        LocalExeList,
        ServerExeList,
        ChangeVideoLayout,
        FullScreen,
        MuteDock,
        Config,
        MeetingClose,
        Null
    }

}
