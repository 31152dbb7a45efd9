/// <summary>
/// Plain value types that describe how one scripted step changes the chat, the narrator line and
/// the choice panel. DataType says what to do with each part, and ChatType picks which side a
/// message appears on.
/// </summary>
public enum DataType
{
    None,
    Update,
    Clean,
    Add,
}

public enum ChatType
{
    Left,
    Right,
}

public struct NarratorData
{
    public DataType OpType;
    public string Msg;
}

public struct ChatTitleData
{
    public DataType OpType;
    public string Title;
}

public struct ChatMsgData
{
    public ChatType MsgType;
    public string Msg;
}

public struct ChatData
{
    public DataType OpType;
    public string Title;
    public ChatMsgData ChatMsg;
}

public struct SelectData
{
    public DataType OpType;
    public int RealIndex;
    public string[] SelectItem;
    public float SelectShowTime;
    public string[] SelectMsgItem;
}
