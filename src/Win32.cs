/*
 * Declares Unicode P/Invoke signatures for the netapi32 calls that enumerate servers and shares
 * and free their buffers. It also declares sequential structs matching the level-100, level-1 and
 * level-2 native record layouts.
 */
using System;
using System.Runtime.InteropServices;

namespace SOLTATOR.Win32;

public static class WindowsAPI
{
    /// <summary>
    /// CharSet.Unicode marshals the string arguments as UTF-16, which the wide-character netapi32
    /// entry points expect.
    /// </summary>
    [DllImport("netapi32", CharSet = CharSet.Unicode)]
    public static extern int NetServerEnum(string servername, int level, ref IntPtr bufptr, int prefmaxlen, ref int entriesread, ref int totalentries, int servertype, string domain, ref int resume_handle);

    [DllImport("netapi32", CharSet = CharSet.Unicode)]
    public static extern int NetShareEnum(string servername, int level, ref IntPtr bufptr, int prefmaxlen, ref int entriesread, ref int totalentries, ref int resume_handle);

    [DllImport("netapi32")]
    public static extern int NetApiBufferFree(IntPtr buffer);
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct SERVER_INFO_100
{
    public int sv100_platform_id;
    public string sv100_name;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct SHARE_INFO_1
{
    public string shi1_netname;
    public uint shi1_type;
    public string shi1_remark;
}

/// <summary>
/// Field order and types must stay as declared, because records are read from native memory by
/// sequential layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct SHARE_INFO_2
{
    public string shi2_netname;
    public uint shi2_type;
    public string shi2_remark;
    public int shi2_permissions;
    public int shi2_max_uses;
    public int shi2_current_uses;
    public string shi2_path;
    public string shi2_passwd;

    /// <summary>
    /// Copies the three fields the levels share; the level-2-only fields keep their defaults, zero
    /// for numbers and null for strings.
    /// </summary>
    public static explicit operator SHARE_INFO_2(SHARE_INFO_1 share)
    {
        return new SHARE_INFO_2 { shi2_netname = share.shi1_netname, shi2_type = share.shi1_type, shi2_remark = share.shi1_remark };
    }
}
