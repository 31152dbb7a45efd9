/*
 * Drives the chat-style game screen from a sequence of GameStepData steps. Refresh is a coroutine
 * that applies one step in a fixed order: clock, power and signal icons, then the chat list, the
 * narrator line and the timed choice, each waiting on the one before. Chat messages live in
 * chatList, which the scrolling list view reads through OnGetItemByIndex to build ChatItem rows.
 * SelectItem buttons write the player's pick into m_selectIndex, and RefreshSelect compares it
 * with the correct index when its timer ends. A wrong or missing pick raises OnGameEndEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using SuperScrollView;

public class GamePanel : MonoBehaviour
{
    public Action OnGameEndEvent;
    [SerializeField]
    private AudioSource m_AudioSource;
    [SerializeField]
    private AudioClip m_AudioClip;
    [SerializeField]
    private Text m_TimeText;
    [SerializeField]
    private Text m_ChatTitle;
    [SerializeField]
    private LoopListView2 m_ChatListView;
    [SerializeField]
    private Text m_NarratorText;
    [SerializeField]
    private GameObject m_SelectRoot;
    [SerializeField]
    private GameObject m_SelectMask;
    [SerializeField]
    private GameObject[] powers;
    [SerializeField]
    private GameObject[] signals;

    //聊天消息
    private List<ChatMsgData> chatList = new List<ChatMsgData>();
    /// <summary>
    /// -1 means no option is picked. RefreshSelect resets it before each choice and treats any
    /// value other than the correct index, including -1, as a wrong answer.
    /// </summary>
    private int m_selectIndex = -1;
    private List<SelectItem> m_SelectItemList = new List<SelectItem>();

    private void Awake()
    {
        // The list starts with chatList's count, zero here, and uses OnGetItemByIndex to build
        // each visible row.
        m_ChatListView.InitListView(chatList.Count, OnGetItemByIndex);
        // Expects children named SelectItem_0 to SelectItem_2 under m_SelectRoot, so a button's
        // list position matches the option index that RefreshSelect passes to SetData.
        for (int i = 0; i < 3; i++)
        {
            SelectItem item = GameUtilities.GetTAutoAdd<SelectItem>(m_SelectRoot.transform.Find(string.Format("SelectItem_{0}", i)).gameObject);
            // A click only records the option's index. The answer is judged when RefreshSelect's
            // timer runs out, so a later click before then replaces an earlier one.
            item.OnItemSelectedEvent = (idx) =>
            {
                m_selectIndex = idx;
            };
            m_SelectItemList.Add(item);
        }
    }

    //刷新G游戏界面
    public IEnumerator Refresh(GameStepData stepData)
    {
        if (!string.IsNullOrEmpty(stepData.Time))
        {
            m_TimeText.text = stepData.Time;
        }
        // -1 marks power as unchanged for this step; the factories default to it, and the same
        // applies to Signal below.
        if (stepData.Power != -1)
        {
            RefreshPower(stepData.Power);
        }
        if (stepData.Signal != -1)
        {
            RefreshSignal(stepData.Signal);
        }
        // Each yield runs the nested coroutine to completion before going on, so a choice's timer
        // only starts after the chat and narrator updates are done.
        if (stepData.StepChatData.OpType !=  DataType.None)
        {
            yield return RefreshChatList(stepData.StepChatData);
        }
        if (stepData.StepNarratorData.OpType != DataType.None)
        {
            yield return RefreshNarrator(stepData.StepNarratorData);
        }
        if (stepData.StepSelectData.OpType == DataType.Update)
        {
            yield return RefreshSelect(stepData.StepSelectData);
        }
        else
        {
            // Any step whose select part is not Update hides the choice panel, including steps
            // that mark it None.
            GameUtilities.SetActiveEx(m_SelectRoot, false);
        }
        yield return null;
    }

    //列表项
    private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        // Indexes outside chatList produce no item.
        if (index < 0 || index >= chatList.Count)
        {
            return null;
        }
        ChatMsgData msgData = chatList[index];
        LoopListViewItem2 item = null;
        // Left and Right messages come from separate row templates named LeftMsg and RightMsg.
        if (msgData.MsgType == ChatType.Left)
        {
            item = listView.NewListViewItem("LeftMsg");
        }
        else
        {
            item = listView.NewListViewItem("RightMsg");
        }

        // A ChatItem is added only when the row lacks one, so later calls on the same row reuse
        // it.
        ChatItem itemScript = item.GetComponent<ChatItem>();
        if (itemScript == null)
        {
            itemScript = item.gameObject.AddComponent<ChatItem>();
        }
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
        }
        itemScript.SetMsg(msgData);
        return item;
    }

    //刷新聊天列表
    private IEnumerator RefreshChatList(ChatData chatData)
    {
        // A null title blanks the header, the literal "None" keeps the current header, and any
        // other string replaces it. RefreshSelect passes "None" so a reply keeps the title.
        if (chatData.Title == null)
        {
            m_ChatTitle.text = string.Empty;
        }
        else if(!chatData.Title.Equals("None"))
        {
            m_ChatTitle.text = chatData.Title;
        }
        // Clean empties the list silently, Add appends one message, and Update replaces the whole
        // list with one message. Add and Update both play the notification clip.
        if (chatData.OpType == DataType.Clean)
        {
            chatList.Clear();
        }
        else if (chatData.OpType == DataType.Add)
        {
            m_AudioSource.PlayOneShot(m_AudioClip);
            chatList.Add(chatData.ChatMsg);
        }
        else if (chatData.OpType == DataType.Update)
        {
            m_AudioSource.PlayOneShot(m_AudioClip);
            chatList.Clear();
            chatList.Add(chatData.ChatMsg);
        }
        // The list view's count is synced after every change, then the view moves to the newest
        // message at index Count - 1.
        m_ChatListView.SetListItemCount(chatList.Count, false);
        m_ChatListView.MovePanelToItemIndex(chatList.Count - 1, 0f);
        yield return null;
    }

    private IEnumerator RefreshNarrator(NarratorData narratorData)
    {
        if (narratorData.OpType ==  DataType.None)
        {
            yield return null;
        }
        // Update shows the message and hides the choice panel; Clean or Add hide the narrator text
        // instead.
        if (narratorData.OpType == DataType.Update)
        {
            m_NarratorText.text = narratorData.Msg;
            GameUtilities.SetActiveEx(m_SelectRoot, false);
            GameUtilities.SetActiveEx(m_NarratorText, true);
        }
        else
        {
            GameUtilities.SetActiveEx(m_NarratorText, false);
        }
    }

    private IEnumerator RefreshSelect(SelectData selectData)
    {
        if (selectData.OpType == DataType.Update)
        {
            // Reset so that a click left over from an earlier choice cannot count as this one's
            // answer.
            m_selectIndex = -1;
            GameUtilities.SetActiveEx(m_NarratorText, false);
            GameUtilities.SetActiveEx(m_SelectMask, false);
            GameUtilities.SetActiveEx(m_SelectRoot, true);
            // Only the buttons that exist are filled, three after Awake. With two options the
            // third button is hidden, and options past the third are not shown.
            for (int i = 0; i < m_SelectItemList.Count; i++)
            {
                if (i < selectData.SelectItem.Length)
                {
                    m_SelectItemList[i].SetData(i, selectData.SelectItem[i]);
                }
                else
                {
                    m_SelectItemList[i].Hide();
                }
            }
            // WaitForSeconds runs on scaled time, so the choice window stretches or shrinks with
            // Time.timeScale.
            yield return new WaitForSeconds(selectData.SelectShowTime);
            GameUtilities.SetActiveEx(m_SelectRoot, false);
            // Example: with RealIndex 1, a click on the second button sets m_selectIndex to 1, and
            // SelectMsgItem[1] is posted as the player's reply. With no click the value stays -1
            // and the game ends.
            if (m_selectIndex == selectData.RealIndex)
            {
                if (selectData.SelectMsgItem.Length > 0)
                {
                    // Posted as a right-side Add message with Title "None", so the reply is
                    // appended and the header stays.
                    ChatData chatData = new ChatData()
                    {
                        OpType = DataType.Add,
                        Title = "None",
                        ChatMsg = new ChatMsgData()
                        {
                            MsgType = ChatType.Right,
                            Msg = selectData.SelectMsgItem[selectData.RealIndex],
                        }
                    };
                    yield return RefreshChatList(chatData);
                }
            }
            else
            {
                // Invoked only if a listener is attached.
                OnGameEndEvent?.Invoke();
                yield return null;
            }
        }
        else
        {
            GameUtilities.SetActiveEx(m_SelectRoot, false);
        }
    }

    private void RefreshSignal(int cnt)
    {
        // Lights the first cnt icons and turns off the rest. With four icons and cnt 2, icons 0
        // and 1 show and icons 2 and 3 hide. A cnt of 0 or below hides them all, and a cnt above
        // the length shows them all.
        for (int i = 0; i < signals.Length; i++)
        {
            if (i < cnt)
            {
                GameUtilities.SetActiveEx(signals[i], true);
            }
            else
            {
                GameUtilities.SetActiveEx(signals[i], false);
            }
        }
    }

    private void RefreshPower(int cnt)
    {
        // Same rule as RefreshSignal, applied to the power icons.
        for (int i = 0; i < powers.Length; i++)
        {
            if (i < cnt)
            {
                GameUtilities.SetActiveEx(powers[i], true);
            }
            else
            {
                GameUtilities.SetActiveEx(powers[i], false);
            }
        }
    }

    //聊天列表
    private class ChatItem : MonoBehaviour
    {
        /// <summary>
        /// Found in Awake from a child named Text.
        /// </summary>
        private Text msgText;
        private void Awake()
        {
            msgText = transform.Find("Text").GetComponent<Text>();
        }
        public void SetMsg(ChatMsgData msgData)
        {
            msgText.text = msgData.Msg;
            // Forces the size fitter to resize the text now, so sizeDelta.y holds the new
            // message's height in this same call.
            msgText.GetComponent<ContentSizeFitter>().SetLayoutVertical();

            float height = msgText.GetComponent<RectTransform>().sizeDelta.y;
            // Rows are at least 36 units tall. A right message that fits that height (for example,
            // measured at 20 and clamped to 36) is right-aligned, while a taller wrapped one such
            // as 72 is left-aligned. Left messages are always left-aligned.
            if(height < 36)
            {
                height = 36;
            }
            if (msgData.MsgType == ChatType.Right)
            {
                if (height > 36)
                {
                    msgText.alignment = TextAnchor.MiddleLeft;
                }
                else
                {
                    msgText.alignment = TextAnchor.MiddleRight;
                }
            }
            else
            {
                msgText.alignment = TextAnchor.MiddleLeft;
            }
            // Sizes the row to the clamped text height.
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }

    private class SelectItem : MonoBehaviour
    {
        /// <summary>
        /// Set by SetData and passed to OnItemSelectedEvent on click.
        /// </summary>
        int m_Index;
        Text m_Content;
        Image m_Image;
        public Action<int> OnItemSelectedEvent;
        private void Awake()
        {
            m_Content = GameUtilities.GetT<Text>(transform, "Text");
            gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnItemSelectedEvent(m_Index);
            });
            m_Image = gameObject.GetComponent<Image>();
        }

        public void SetData(int idx, string content)
        {
            // The Image is turned off each time an option is shown and again in OnDisable.
            m_Image.enabled = false;
            m_Index = idx;
            m_Content.text = content;
            GameUtilities.SetActiveEx(gameObject, true);
        }

        public void Hide()
        {
            GameUtilities.SetActiveEx(gameObject, false);
        }

        /// <summary>
        /// Clearing here means a hidden button carries no old text into the next choice.
        /// </summary>
        private void OnDisable()
        {
            m_Content.text = string.Empty;
            m_Image.enabled = false;
        }
    }
}

/// <summary>
/// Describes one scripted step. The factories set the parts a step does not use to None, and a
/// power or signal of -1 or an empty time leaves that display unchanged.
/// </summary>
public class GameStepData
{
    public float NextStepDelay;
    public ChatData StepChatData;
    public NarratorData StepNarratorData;
    public SelectData StepSelectData;
    public int Power;
    public int Signal;
    public string Time;

    /// <summary>
    /// Resets the screen: Clean on all three parts clears the chat list and hides both the narrator
    /// and the choice panel. The clock is set to the given time, which defaults to "13:00".
    /// </summary>
    public static GameStepData CreateNoneData(float delay, int power = -1, int signal = -1, string time = "13:00")
    {
        return new GameStepData() 
        {
            NextStepDelay = delay,
            Time = time,
            StepChatData = new ChatData() { OpType = DataType.Clean },
            StepNarratorData = new NarratorData() { OpType = DataType.Clean },
            StepSelectData = new SelectData() { OpType = DataType.Clean },
            Power = power,
            Signal = signal
        };
    }

    /// <summary>
    /// Only the narrator part acts. The select part is None, so Refresh still hides the choice
    /// panel.
    /// </summary>
    public static GameStepData CreateNarratorStepData(float delay, DataType type, string msg = "", int power = -1, int signal = -1, string time = "")
    {
        return new GameStepData()
        {
            NextStepDelay = delay,
            Time = time,
            Power = power,
            Signal = signal,
            StepChatData = new ChatData() { OpType = DataType.None },
            StepSelectData = new SelectData() { OpType = DataType.None },
            StepNarratorData = new NarratorData() {
                OpType = type,
                Msg = msg
            }
        };
    }

    /// <summary>
    /// Pass the title "None" to keep the current header, or null to blank it.
    /// </summary>
    public static GameStepData CreateChatStepData(float delay, DataType type, ChatType chatType,  string msg, string title, int power = -1, int signal = -1, string time = "")
    {
        return new GameStepData()
        {
            NextStepDelay = delay,
            Power = power,
            Signal = signal,
            Time = time,
            StepChatData = new ChatData()
            {
                OpType = type,
                ChatMsg = new ChatMsgData()
                {
                    MsgType = chatType,
                    Msg = msg,
                },
                Title = title
            },
            StepSelectData = new SelectData() { OpType = DataType.None },
            StepNarratorData = new NarratorData() { OpType = DataType.None }
        };
    }

    /// <summary>
    /// items are the options shown; idx is the correct option index; msgs holds the reply posted
    /// for each option; showTime is how long the choices stay open.
    /// </summary>
    public static GameStepData CreateSelectStepData(float delay, DataType type, int idx, string[] items, string[] msgs, float showTime = 5,
         int power = -1, int signal = -1, string time = "")
    {
        // The type must be Update for the choice to appear; any other value only hides the choice
        // panel. When the correct option is picked, msgs is indexed by idx to get the reply.
        return new GameStepData()
        {
            NextStepDelay = delay,
            Power = power,
            Signal = signal,
            Time = time,
            StepChatData = new ChatData() { OpType = DataType.None },
            StepNarratorData = new NarratorData() { OpType = DataType.None },
            StepSelectData = new SelectData()
            {
                OpType = type,
                RealIndex = idx,
                SelectItem = items,
                SelectMsgItem = msgs,
                SelectShowTime = showTime,
            }
        };
    }
}
