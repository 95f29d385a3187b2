using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Markup;

namespace TELRELOR.View
{
    /// <summary>
    /// BLL辅助类
    /// </summary>
    public class BLL
    {

        #region 获取联动的邮件内容

        /// <summary>
        /// Builds the HTML body of the invitation. The link and the pin come from one call to
        /// GetTELRELORRoomUriAndPin; null when it returns none.
        /// </summary>
        public static string GetEmailContent(string entityid)
        {
            // Element 0 is the join link and element 1 the pin already passed through
            // Base64Converter with true. A null array comes back when the service object is
            // missing or the invite request threw, and SendEmail turns it into a connection error.
            string[] uriAndPin = GetTELRELORRoomUriAndPin(entityid);
            if (uriAndPin == null)
                return null;
            string yspurl = uriAndPin[0];
            string emailHTML;

            #region 被叫发送邮件 有YSPURL、密码、客户端查找的内容
            string pin = uriAndPin[1];
            
            string SharePeriod = TELRELOR.Interface.IApp.IResources.User.SharePeriod.ToString();
            // SharePeriod counts hours, so the expiry is now plus that many hours; SharePeriod 48
            // ends two days from now at the same minute.
            DateTime ExpireTime = DateTime.Now + new TimeSpan(TELRELOR.Interface.IApp.IResources.User.SharePeriod, 0, 0);
            // Month and day without leading zeros plus 24-hour time, shown in the text as the
            // deadline.
            string expireString = ExpireTime.ToString("M月d日HH:mm");
            // Whole days are shown when the period divides by 24: 48 gives "2天" (days), while 36
            // gives "36小时" (hours).
            string expireDate = (TELRELOR.Interface.IApp.IResources.User.SharePeriod % 24 == 0 ? (TELRELOR.Interface.IApp.IResources.User.SharePeriod / 24).ToString() + "天" : TELRELOR.Interface.IApp.IResources.User.SharePeriod.ToString() + "小时");
            emailHTML = "您好！<br></br>"; 
            // An empty pin string selects the wording without a password; otherwise the pin is
            // written into the text.
            if (pin == string.Empty) 
                emailHTML += "&nbsp;您已被邀请参加视频会议，进入会议方式分为两种：<br></br>";
            else
            {
                // The pin from GetTELRELORRoomUriAndPin went through Base64Converter with true;
                // here it goes through again with false before it is written into the mail.
                pin = Tool.Base64.Base64.Base64Converter(pin, false);
                emailHTML += string.Format("&nbsp;您已被邀请参加视频会议，本次会议密码为：“{0}”，进入会议方式分为两种：<br></br>", pin);
            }
            // Both placeholders take the current user's display name, so the recipient searches
            // for that name and picks the room of the same name.
            emailHTML += string.Format("&nbsp;第一种：通过客户端查找“{0}”，选择房间名称为“{1}”，点此进入。<br></br>", TELRELOR.Interface.IApp.IResources.User.CurrentUserDisplay, TELRELOR.Interface.IApp.IResources.User.CurrentUserDisplay, TELRELOR.Interface.IApp.IResources.User.CurrentUserDisplay);
            emailHTML += string.Format("&nbsp;第二种：点击此链接后输入“您的姓名”进入，");
            // Period and deadline come from the same SharePeriod as the period parameter that
            // GetTELRELORRoomUriAndPin puts into the link, so the mail text and the link agree.
            emailHTML += string.Format("该链接{0}内（{1}前）有效。", expireDate, expireString);
            emailHTML += "<a href='" + yspurl + "'CheckCode')%>" + yspurl + "</a>。";
            emailHTML += "如果您是第一次用您的电脑参会，您需要按照提示安装视频会议插件。";
            #endregion

            return emailHTML;
        
        }
        /// <summary>
        /// Asks the portal user service for the room's invite text, cuts the portal host, key and
        /// room PIN out of it by fixed markers, and builds a join link from the login address,
        /// those parts and an expiry stamp. It returns null only when the service object is missing
        /// or the invite request throws. Errors while cutting the text are not caught here and
        /// reach the caller.
        /// </summary>
        public static string[] GetTELRELORRoomUriAndPin(string entityid)
        {
            string EmailURL, _portalAddress;
            string _pin, _portalKey, _period;
            int indexBegin, indexEnd;

            #region 获取ServicesAPIClass中的ServiceUser 如果为空则返回null
            // With no service object there is nothing to ask, so the method ends with null.
            ServiceAccess.VidyoPortalUserServiceWithAuthentication servive = ServiceAccess.MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            if (servive == null)
                return null;
            #endregion

            #region 建立PortalUser请求信息
            ServiceAccess.VidyoPortalUser.GetInviteContentRequest getInviteContentRequest =
                new ServiceAccess.VidyoPortalUser.GetInviteContentRequest();
            // The entity id passed in is used as the room id of the request.
            getInviteContentRequest.roomID = entityid;
            #endregion

            #region 在VidyoPortalUser获取邀請信
            #region 没有邀请信则返回
            string emailconventContect = "";
            // Any exception from the service call ends the method with null, not only a missing
            // invite.
            try
            {
                ServiceAccess.VidyoPortalUser.GetInviteContentResponse getInviteContentResponse = servive.getInviteContent(getInviteContentRequest);
                emailconventContect = getInviteContentResponse.content;
            }
            catch
            {
                return null;
            }
            #endregion

            #region 解析返回内容
            /*
             * 房间号
             * 平台地址                      填入平台地址验证界面
             * 网页URI (E-mail URI)          含 key、portal、pin、period 参数
             * 网页URI对应邮件中URI    形如 : Click http://<地址>, select this invite.
             * 网页URI对应邮件中平台   形如 : Address: http://<地址>
             * 网页URI对应邮件中Key    形如 : key=<portalkey>
             * 网页URI对应邮件中Pin    形如 : Room PIN: 972117 (<房间>)
             */

            #region 获取真实地址
            indexBegin = emailconventContect.IndexOf("Click http://", 0);
            indexEnd = emailconventContect.IndexOf("/", indexBegin + 13);
            _portalAddress = emailconventContect.Substring(indexBegin + 13, indexEnd - indexBegin - 13);
            #endregion
            #region 获取完整平台URI
            EmailURL = TELRELOR.Interface.IApp.IResources.LoginData.AddressFillName;
            #endregion
            #region 获取加密的portalkey
            indexBegin = emailconventContect.IndexOf("key=", 0);
            // 4 is the length of "key=", and the key runs to the end of its line.
            indexEnd = emailconventContect.IndexOf("\n", indexBegin + 4);
            _portalKey = emailconventContect.Substring(indexBegin + 4, indexEnd - indexBegin - 4);
            // Spaces are dropped before the key goes through Base64Converter.
            _portalKey = _portalKey.Replace(" ", "");
            _portalKey = Tool.Base64.Base64.Base64Converter(_portalKey, true);
            #endregion
            #region 获取Pin 形如 : Room PIN: 972117
            // Invite text without a room PIN leaves the pin as an empty string before conversion.
            if (emailconventContect.Contains("Room PIN"))
            {
                indexBegin = emailconventContect.IndexOf("Room PIN: ", 0);// *** 这里1010演示平台和演示平台有一定区别
                indexEnd = emailconventContect.IndexOf(")", indexBegin + 10);// *** 这里这样截取可能结尾为TRDR
                // 10 is the length of "Room PIN: ". The pin is everything after it up to the next
                // closing parenthesis.
                _pin = emailconventContect.Substring(indexBegin + 10, indexEnd - indexBegin - 10);
            }
            else
            {
                _pin = string.Empty;
            }
            #endregion
            // Host and pin are converted here, after the pin test above, so element 1 of the
            // result holds the converted pin.
            _portalAddress = Tool.Base64.Base64.Base64Converter(_portalAddress, true);
            _pin = Tool.Base64.Base64.Base64Converter(_pin, true);

            #region 加入时间周期
            // Elapsed time from the Unix epoch, measured from local DateTime.Now, then moved
            // forward by SharePeriod hours.
            TimeSpan ts = (DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0));
            // Each hour adds 3,600,000 ms, so SharePeriod 24 moves the stamp 86,400,000 ms
            // forward.
            ts += new TimeSpan(TELRELOR.Interface.IApp.IResources.User.SharePeriod, 0, 0);
            // Rounded to whole milliseconds and written as decimal digits.
            _period = Convert.ToInt64(ts.TotalMilliseconds).ToString();
            _period = Tool.Base64.Base64.Base64Converter(_period, true);
            // Two random characters from GetRandomChar are appended after the conversion.
            _period += GetRandomChar(2);
            #endregion


            // The login address is followed directly by "&key=". The parameters are joined onto it
            // as they are, in the order key, portal, pin, period.
            EmailURL = string.Format("{0}&key={1}&portal={2}&pin={3}&period={4}"
                , TELRELOR.Interface.IApp.IResources.LoginData.AddressFillName, _portalKey, _portalAddress, _pin, _period);
            #endregion

            #endregion

            // Index 0 is the link and index 1 the converted pin; GetEmailContent reads them in
            // that order.
            string[] TELRELORRoomURI = new string[2] { EmailURL,_pin} ;
            return TELRELORRoomURI;
        }
        /// <summary>
        /// Builds charCount characters. Each one comes from one of three classes chosen with equal
        /// chance: a lower-case code 97–122, an upper-case code 65–89 or a digit code 48–56, since
        /// the upper bound of Random.Next is exclusive.
        /// </summary>
        static string GetRandomChar(int charCount)
        {
            string RandomString = string.Empty;
            Random random = new Random();
            for (int i = 0; i < charCount; i++)
            {
                int number = 0;
                int r = random.Next(0, 3);
                if (r == 0)
                    number = random.Next(97, 123);
                else if (r == 1)
                    number = random.Next(65, 90);
                else
                    number = random.Next(48, 57);
                RandomString += ((char)number).ToString();
            }
            return RandomString;
        }

        /// <summary>
        /// Runs on a background task so Outlook start-up and the portal request don't block the
        /// caller. The mail is only displayed, with an empty recipient, for the user to fill in and
        /// send. Without the room's link, the user is told the server was not reached; any
        /// exception ends in the same Outlook message.
        /// </summary>
        public static void SendEmail(string entityid)
        {
            // The lambda runs on a thread-pool thread, so SendEmail returns at once. The COM calls
            // and the message boxes below run off the UI thread.
            System.Threading.Tasks.Task.Factory.StartNew(()=>
            {
                Microsoft.Office.Interop.Outlook.Application _app = null;
                try
                {
                    _app = new Microsoft.Office.Interop.Outlook.Application();
                    Microsoft.Office.Interop.Outlook.MailItem _mail = (Microsoft.Office.Interop.Outlook.MailItem)_app.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
                    _mail.To = "";
                    // The subject is the fixed text plus today's date as eight digits: year,
                    // month, day.
                    _mail.Subject = "会议邀请"+DateTime.Now.ToString("yyyyMMdd");
                    _mail.BodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML;
                    // The portal request happens after Outlook has started and the mail item
                    // exists, so a failed request leaves that item undisplayed.
                    string content = GetEmailContent(entityid);
                    if (content == null)
                    {
                        System.Windows.MessageBox.Show("未能连接到服务器，请重试", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    _mail.HTMLBody = content;
                    // Display opens the draft for the user instead of sending it.
                    _mail.Display();
                    _mail = null;
                    _app = null;
                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show("没有安装或没有配置OutLook!!", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            });
        }
        #endregion

        /// <summary>
        /// 获取当前应用的窗口句柄数组
        /// </summary>
        /// <returns></returns>
        public static uint[] GetWindowsHandleByThisApp()
        {
            // Each open WPF window of this application adds its Win32 handle, cast to uint. A
            // window whose native window does not exist yet gives 0.
            List<uint> winhandle = new List<uint>();
            foreach (Window window in System.Windows.Application.Current.Windows)
                winhandle.Add((uint)new WindowInteropHelper(window).Handle);

            return winhandle.ToArray();
        }

        #region 聊天记录
        /// <summary>
        /// Writes the chat's messages to a new text file in a folder the user picks, one line per
        /// message: time, user name, a colon and the text. It returns true only when the file was
        /// written. No messages, a cancelled dialog, an existing file of the same name or any
        /// exception each give false, and all of them except the cancel show a message box.
        /// </summary>
        public static bool ExportChatNote(TELRELOR.Interface.IChat chatNote)
        {
            //接口
            try
            {
                if (chatNote.Messages.Count == 0)
                {
                    TELRELOR.View.UserControls.WindowMessage.ShowDialogOnlyYes("没有聊天记录!", "提示");
                    return false;
                }
                // Group chats use "群聊_" plus the conference owner's display name, and other chats
                // use "私聊_" plus the chat id. The short date and time and ".txt" follow.
                string printString = chatNote.RoomType == TELRELOR.Interface.ChatRoomType.GroupChat ? "群聊_" : "私聊_";
                printString += chatNote.RoomType == TELRELOR.Interface.ChatRoomType.GroupChat ? TELRELOR.Interface.IApp.IResources.Conference.ConferenceOwnerDisplayName
                                                                                            : chatNote.ChatId;
                printString += "_";
                printString += System.DateTime.Now.ToShortDateString() + "_" + System.DateTime.Now.ToShortTimeString() + ".txt";
                // Date separators and the time's colons become underscores, so 14:05 becomes
                // 14_05, because neither / nor : may appear in a Windows file name.
                printString = printString.Replace("/", "_");
                printString = printString.Replace(":", "_");
                System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                // The dialog starts at the user's desktop folder.
                folderDialog.SelectedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
                System.Windows.Forms.DialogResult result = folderDialog.ShowDialog();
                // Yes is accepted as well as OK.
                if (result == System.Windows.Forms.DialogResult.OK || result == System.Windows.Forms.DialogResult.Yes)
                {
                    string path = folderDialog.SelectedPath + "\\" + printString;
                    string printText = string.Empty;
                    foreach (TELRELOR.Interface.IMessage messgae in chatNote.Messages)
                    {
                        printText += messgae.Time.ToString() + " " + messgae.UserName + ": ";
                        printText += messgae.Context + "\n";
                    }
                    // An existing file is never overwritten; the export stops instead.
                    if (System.IO.File.Exists(path))
                    {
                        TELRELOR.View.UserControls.WindowMessage.ShowDialogOnlyYes("已存在此文件!", "提示");
                        return false;
                    }  
                    // The empty file is created first, then opened by StreamWriter in append mode
                    // with Encoding.Default.
                    System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Create);
                    file.Close();
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(path, true, Encoding.Default);
                    sw.Write(printText);
                    sw.Close();
                    TELRELOR.View.UserControls.WindowMessage.ShowDialogOnlyYes("聊天记录导出成功,请查收!", "提示");
                    return true;
                }
                return false; 
            }
            catch (Exception ex)
            {
                TELRELOR.View.UserControls.WindowMessage.ShowDialogOnlyYes("导出失败,请确认是否存在聊天记录", "提示");
                string E = ex.ToString();
                return false;
            }
        }
        #endregion

        #region 聊天字符转表情
        /// <summary>
        /// Turns chat text into a FlowDocument in which each escape written as a backslash, u and
        /// four hex digits becomes a 25×25 emoji image from Skin\FaceStore\emoji under the
        /// application folder. The text between escapes is kept as runs. When the first two hex
        /// digits are D8–DB, that escape and the next one, 12 characters, name a single image. Any
        /// exception is logged as Fatal, and the plain text is returned in one paragraph.
        /// </summary>
        public static FlowDocument StrToFlwoDoc(string str)
        {
            try
            {
                FlowDocument indoc = new FlowDocument();
                indoc.Focusable = false;
                // Matches the escape as literal text, six characters each, not as a decoded
                // character.
                System.Text.RegularExpressions.MatchCollection HashTable = System.Text.RegularExpressions.Regex.Matches(str, @"\\u[0-9a-fA-F]{4}");
                // Text without escapes becomes one paragraph holding one run.
                if (HashTable.Count == 0)//无表情
                {
                    indoc.Blocks.Add(new Paragraph(new Run(str)));
                    return indoc;
                }
                int last = 0; bool haschange = false;
                string face = str;
                string School8FacePath = AppDomain.CurrentDomain.BaseDirectory + @"\Skin\FaceStore\emoji\";
                string uni = string.Empty;
                Paragraph para = new Paragraph();
                for (int i = 0; i < HashTable.Count; i++)    //转换
                {
                    // This flag is set after a pair was consumed, so the match for the second half
                    // is skipped once.
                    if (haschange)  //有16进制字符
                    {
                        haschange = false;
                    }
                    else
                    {
                        // Plain text between the previous escape and this one becomes its own run.
                        if (HashTable[i].Index > last)
                        {
                            para.Inlines.Add(new Run(face.Substring(last, HashTable[i].Index - last)));
                            last = HashTable[i].Index;
                        }
                        int num = Convert.ToInt32(HashTable[i].Value.Substring(2, 2), 16);  //取第一组16进制转换的值,判断是否是4字符
                        if (num >= 0xD8 && num <= 0xDB)
                        {
                            haschange = true;
                            // Twelve characters cover this escape and the one right after it.
                            uni = face.Substring(last, 12);
                            last += 12;
                        }
                        else
                        {
                            uni = face.Substring(last, 6);
                            last += 6;
                        }
                        uni = uni.Replace(@"\", "");
                        if (System.IO.File.Exists(School8FacePath + uni + ".png"))
                        {
                            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                            // BlockToString writes this Tag back when the document is turned into
                            // a string.
                            image.Tag = uni;//uni
                            image.Height = image.Width = 25;
                            image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(School8FacePath + uni + ".png"));
                            para.Inlines.Add(image);
                        }
                        else
                        {
                            // An escape without an image file shows placeholder text instead.
                            para.Inlines.Add(new Run("[表情]"));//未找到对应表情
                        }
                    }
                }
                // Text after the last match is kept. Index + 6 is the end of that match, and for a
                // pair the last match is its second half, so the whole pair has already been
                // consumed.
                if (HashTable[HashTable.Count - 1].Index + 6 < face.Length)
                {
                    string last_str = face.Substring(HashTable[HashTable.Count - 1].Index + 6, face.Length - (HashTable[HashTable.Count - 1].Index + 6));
                    para.Inlines.Add(new Run(last_str));
                }
                indoc.Blocks.Add(para);
                return indoc;
            }
            catch (Exception ex)
            {
                Tool.Log.SetLogs(DateTime.Now + ex.ToString() + "字符转换富文本失败", Tool.LogType.Fatal);
                return new FlowDocument(new Paragraph(new Run(str)));
            }
        }
        #endregion

        #region FlowDocument富文本内的内容转换成字符串
        /// <summary>
        /// Joins the strings of the document's top-level blocks in order, with no separator between
        /// paragraphs.
        /// </summary>
        public static string FlowDocToString(FlowDocument flowDoc)
        {
            string str = string.Empty;
            foreach (Block block in flowDoc.Blocks) //段落管理
            {
                str += BlockToString(block);
            }
            return str;
        }
        /// <summary>
        /// Sections are walked recursively. An image in a BlockUIContainer or InlineUIContainer
        /// gives its Tag text, or "[图片]" when Tag is null. In a paragraph, runs give their text and
        /// a Span gives only the text of its direct Run children. Other block and inline types, and
        /// containers holding something other than an Image, add nothing.
        /// </summary>
        public static string BlockToString(Block block)
        {
            string str = string.Empty;
            if (block is Section)   //Section处理
            {
                foreach (Block b in (block as Section).Blocks)
                {
                    str += BlockToString(b);
                }
            }
            else if (block is BlockUIContainer)//BlockUIContainer处理
            {
                if ((block as BlockUIContainer).Child is System.Windows.Controls.Image)
                {
                    System.Windows.Controls.Image image = ((block as BlockUIContainer).Child as System.Windows.Controls.Image);
                    if (image.Tag != null)
                    {
                        string uniStr = image.Tag.ToString();
                        str += uniStr;
                    }
                    else
                        str += "[图片]";
                }
            }
            else if (block is Paragraph)            //Paragraph处理
            {
                Paragraph parg = (Paragraph)block;
                foreach (Inline inline in (block as Paragraph).Inlines)
                {
                    if (inline is Run)//文本内容类
                        str += (inline as Run).Text;
                    else if (inline is Span)//Span类
                    {
                        foreach (Inline i in (inline as Span).Inlines)
                        {
                            if (i is Run)
                                str += (i as Run).Text;
                        }
                    }
                    else if (inline is InlineUIContainer)//容器类
                    {
                        InlineUIContainer inaner = inline as InlineUIContainer;
                        if (inaner.Child is System.Windows.Controls.Image)
                        {
                            System.Windows.Controls.Image image = (inaner.Child as System.Windows.Controls.Image);
                            if (image.Tag != null)
                            {
                                string uniStr = image.Tag.ToString();
                                str += uniStr;
                            }
                            else
                                str += "[图片]";
                        }
                    }
                }
            }
            return str;
        }
        #endregion
        #region 计算字符串长度
        /// <summary>
        /// Counts display width: a character that Encoding.Default turns into more than one byte
        /// counts 2, and any other character counts 1. "ab中" gives 4 when the code page encodes 中
        /// in two bytes.
        /// </summary>
        public static int Text_Length(string Text)
        {
            int count = 0;
            for (int i = 0; i < Text.Length; i++)
            {
                byte[] temp = Encoding.Default.GetBytes(Text.Substring(i, 1)); //使用系统默认编码转化为字节
                if (temp.Length > 1)//如果这个字节长度大于一的话说明这字符为汉字
                    count += 2;
                else
                    count++;
            }
            return count;
        }
        /// <summary>
        /// 限制字符
        /// </summary>
        /// <param name="limit">限制范围</param>
        /// <param name="Text"></param>
        /// <returns></returns>
        public static string GetLimitString(int limit, string Text)
        {
            // Text within the limit is returned unchanged, without "...".
            if (Text_Length(Text) <= limit)
                return Text;
            else
            {
                int count = 0;
                string newText = string.Empty;
                for (int i = 0; i < Text.Length; i++)
                {
                    string temp_str = Text.Substring(i, 1);
                    byte[] temp = Encoding.Default.GetBytes(temp_str); //使用系统默认编码转化为字节
                    if (temp.Length > 1)//如果这个字节长度大于一的话说明这字符为汉字
                        count += 2;
                    else
                        count++;
                    newText = newText + Text.Substring(i, 1);
                    // The limit is checked after the character is added. With limit 3 on "中文ab", 中
                    // brings the count to 2 and 文 to 4, so the loop stops there and "中文..." is
                    // returned.
                    if (count >= limit)
                        break;
                }
                // The ellipsis is not counted against the limit.
                newText += "...";
                return newText;
            }
        }
        #endregion
    }
}
