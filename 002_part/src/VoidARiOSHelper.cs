/**
 * PrineVik辅助类(iOS)
 * 说明: iOS在此无法运行, 因此不增加任何内容, 全部沿用默认辅助类
 **/
public class VoidARiOSHelper : PrineVikDefaultHelper
{
}
