/**
 * 错误码, 作为ERROR事件的数据发送
 */
public enum PrineVikErrorCode
{
    CONNECT_FAIL,
    KEY_FAIL,
    WWW_FAIL
}
