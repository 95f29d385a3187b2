/*
 * Numbered kinds of chat room and of meeting mode.
 */
namespace TELRELOR.BO
{
    public enum ChatRoomType
    {
        PrivateChat = 1,
        GroupChat = 2

    }

    public enum ModeType
    {
        Group = 0,
        Lecture,
        NewLecture
    }
}
