/**
 * PrineVik事件: 事件名称与附带数据
 */
public class PrineVikEvent
{
    public const string FIND = "FIND";
    public const string LOST = "LOST";
    public const string ERROR = "ERROR";
    public const string COMPLETE = "COMPLETE";
    public const string PROGRESS = "PROGRESS";
    public const string READY = "READY";
    public const string SUCCESS = "SUCCESS";
    // PrineVikBase appends the native command number, so command 310 arrives as "NATIVE_COMMAND310".
    public const string NATIVE_COMMAND = "NATIVE_COMMAND";

    public string type;
    public object data;

    public PrineVikEvent(string type, object data)
    {
        this.type = type;
        this.data = data;
    }
}
