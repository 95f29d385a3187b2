using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TELRELOR.Interface;

namespace TELRELOR.Chat
{
    /// <summary>
    /// A chat note and its messages. The instance IResources holds is also the factory: it keeps
    /// every note of this run, Save writes a note to the chat folder, and Select reads a saved note
    /// back when this run holds none.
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
            Chat chat = notes.FirstOrDefault(c => c.ChatId == chatId && c.RoomType == roomType);
            if (chat != null || !File.Exists(FileName(roomType, chatId)))
                return chat;
            chat = new Chat(notes) { ChatId = chatId, RoomType = roomType };
            // Save's form: a line that starts with the time and "name: " begins a message; any other
            // line goes on the message before it, after the line break it had.
            foreach (string line in File.ReadAllLines(FileName(roomType, chatId)))
            {
                int colon = line.Length > 20 && line[19] == ' ' ? line.IndexOf(": ", 20) : -1;
                if (colon > 0 && DateTime.TryParseExact(line.Substring(0, 19), "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out DateTime time))
                    chat.Messages.Add(new Message { Time = time, UserName = line.Substring(20, colon - 20), Context = line.Substring(colon + 2) });
                else if (chat.Messages.Count > 0)
                    chat.Messages[chat.Messages.Count - 1].Context += Environment.NewLine + line;
            }
            return chat;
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
            File.WriteAllLines(FileName(RoomType, ChatId),
                Messages.Select(m => m.Time.ToString("yyyy-MM-dd HH:mm:ss") + " " + m.UserName + ": " + m.Context));
        }

        static string FileName(ChatRoomType roomType, string chatId)
        {
            string name = string.Concat((roomType + "_" + chatId).Split(Path.GetInvalidFileNameChars()));
            return Path.Combine(Constant.CHAT_FILE_PATH, name + ".txt");
        }
    }

    public class Message : IMessage
    {
        public string UserName { get; set; }
        public string Context { get; set; }
        public DateTime Time { get; set; }
    }
}
