using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TELRELOR.Interface;

namespace TELRELOR.Chat
{
    /// <summary>
    /// A chat note and its messages. The instance IResources holds is also the factory: it keeps
    /// every note of this run, and Save writes a note to the chat folder.
    /// </summary>
    public class Chat : IChat
    {
        private readonly List<Chat> notes;

        public Chat()
        {
            notes = new List<Chat>();
        }

        private Chat(List<Chat> notes)
        {
            this.notes = notes;
            notes.Add(this);
        }

        public string ChatId { get; set; }
        public ChatRoomType RoomType { get; set; }
        public List<IMessage> Messages { get; set; } = new List<IMessage>();

        public IChat Select(string chatId, ChatRoomType roomType)
        {
            return notes.FirstOrDefault(c => c.ChatId == chatId && c.RoomType == roomType);
        }

        public IChat CreateChat()
        {
            return new Chat(notes);
        }

        public IMessage CreateMessage()
        {
            return new Message { Time = DateTime.Now };
        }

        public void Add(string userName, string context)
        {
            Messages.Add(new Message { UserName = userName, Context = context, Time = DateTime.Now });
        }

        public void Save()
        {
            Directory.CreateDirectory(Constant.CHAT_FILE_PATH);
            string name = string.Concat((RoomType + "_" + ChatId).Split(Path.GetInvalidFileNameChars()));
            File.WriteAllLines(Path.Combine(Constant.CHAT_FILE_PATH, name + ".txt"),
                Messages.Select(m => m.Time.ToString("yyyy-MM-dd HH:mm:ss") + " " + m.UserName + ": " + m.Context));
        }
    }

    public class Message : IMessage
    {
        public string UserName { get; set; }
        public string Context { get; set; }
        public DateTime Time { get; set; }
    }
}
