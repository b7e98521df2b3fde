using System.Runtime.InteropServices;
using UnityEngine;

/**
 * 工具类
 */
public class PrineVikUtils
{
    /// <summary>
    /// RGBA bytes, four per pixel in the order of the array.
    /// </summary>
    public static byte[] Color32ArrayToByteArray(Color32[] colors)
    {
        byte[] bytes = new byte[colors.Length * 4];
        GCHandle handle = GCHandle.Alloc(colors, GCHandleType.Pinned);
        Marshal.Copy(handle.AddrOfPinnedObject(), bytes, 0, bytes.Length);
        handle.Free();
        return bytes;
    }

    /// <summary>
    /// Slot index holds 16 doubles in OpenGL's column-major order, the same order as Matrix4x4's index.
    /// </summary>
    public static void getMatrix(int index, double[] data, ref Matrix4x4 m)
    {
        for (int i = 0; i < 16; i++)
        {
            m[i] = (float)data[index * 16 + i];
        }
    }

    public static Vector3 GetPosition(Matrix4x4 m)
    {
        return new Vector3(m.m03, m.m13, m.m23);
    }

    public static Quaternion GetRotation(Matrix4x4 m)
    {
        return Quaternion.LookRotation(new Vector3(m.m02, m.m12, m.m22), new Vector3(m.m01, m.m11, m.m21));
    }

    public static Vector3 GetScale(Matrix4x4 m)
    {
        return new Vector3(new Vector3(m.m00, m.m10, m.m20).magnitude, new Vector3(m.m01, m.m11, m.m21).magnitude, new Vector3(m.m02, m.m12, m.m22).magnitude);
    }
}
