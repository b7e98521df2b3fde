/*
 * Receives calls through the Java IPrineVikCallBack interface and forwards each command and
 * message to the AR core's NativeMessage.
 */
using UnityEngine;

/**
 * Android的消息回调类
 **/
public class PrineVikCallBack : AndroidJavaProxy
{
	public PrineVikCallBack() : base("cn.prinevik.engine.IPrineVikCallBack")
	{ }

	void call(int command, string message)
	{
		PrineVik.GetInstance().ARCore.NativeMessage(command, message);
	}
}
