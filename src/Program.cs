/*
 * Lists computer names from the Windows network server enumeration, and the shares of one named
 * computer. Each collection copies the native result into a managed array and exposes Length, an
 * indexer and a non-generic enumerator. Each Create call enumerates through WindowsAPI, walks the
 * returned buffer one fixed-size structure at a time with Marshal.PtrToStructure, then frees it
 * with NetApiBufferFree. The enumerators keep a reference to their collection and a cursor
 * starting at -1.
 */
using System;
using System.Runtime.InteropServices;
using SOLTATOR.Win32;

namespace SOLTATOR.Net;

public class NetWorkPCs:System.Collections.IEnumerable
{
    /// <summary>
    /// Null until Create runs, and each later Create replaces it.
    /// </summary>
    string[] pcNames = null;
    public NetWorkPCs()
    {

    }
    public void Create()
    {
        string serverName = "";
        int level = 100;
        IntPtr bufPtr = new IntPtr();
        int prefmaxlen = -1;
        int entriesread = 0;
        int totalentries = 0;
        int servertype = 3;
        int resumehandle = 0;
        // entriesread receives how many SERVER_INFO_100 records bufPtr holds, and it sets both the
        // array size and the loop count below.
        WindowsAPI.NetServerEnum(serverName, level, ref bufPtr, prefmaxlen, ref entriesread, ref totalentries, servertype, null, ref resumehandle);
        Type type = typeof(SERVER_INFO_100);
        int iSize = Marshal.SizeOf(type);
        // The array is sized from entriesread, so Length and the indexer fail until Create has
        // run.
        pcNames = new string[entriesread];
        for (int i = 0; i < entriesread; i++)
        {
            
            // Records lie back to back, so record i starts at bufPtr plus i times the marshalled
            // size; if that size were 16, record 2 would start 32 bytes in.
            IntPtr currentPtr = new IntPtr(bufPtr.ToInt64() + (i * iSize));
            SERVER_INFO_100 siTemp = (SERVER_INFO_100)Marshal.PtrToStructure(currentPtr, type);
            pcNames[i] = siTemp.sv100_name;
        }
        // PtrToStructure has already copied each name into a managed string, so the native buffer
        // can be released here.
        WindowsAPI.NetApiBufferFree(bufPtr);
    }
    public int Length
    {
        get
        {
            return pcNames.Length;
        }
    }
    public string this[int index]
    {
        get
        {
            return pcNames[index];
        }
    }
    public System.Collections.IEnumerator GetEnumerator()
    {
        return new NetWorkPCsEnumerator(this);
    }
}
public class NetWorkPCsEnumerator : System.Collections.IEnumerator
{
    NetWorkPCs netWorkPCs;
    int index = -1;
    public NetWorkPCsEnumerator(NetWorkPCs netWorkPCs)
    {
        this.netWorkPCs = netWorkPCs;
    }
    public object Current
    {
        get
        {
            return netWorkPCs[index];
        }
    }
    public bool MoveNext()
    {
        // With Length 3 the cursor moves -1, 0, 1, 2 and the fourth call returns false; reading
        // Current before the first MoveNext would index -1 and throw.
        if (index < netWorkPCs.Length - 1)
        {
            index++;
            return true;
        }
        else
        {
            return false;
        }
    }
    public void Reset()
    {
        index = -1;
    }
}

public class PCShares:System.Collections.IEnumerable
{
    private SHARE_INFO_2[] shi;
    public SHARE_INFO_2 this[int index]
    {
        get
        {
            return shi[index];
        }
    }
    public int Length
    {
        get
        {
            if (shi == null)
            {
                return 0;
            }
            else
            {
                return shi.Length;
            }
        }
    }
    public System.Collections.IEnumerator GetEnumerator()
    {
        return new PCSharesEnumerator(this);
    }
    public void Create(string pcname)
    {
        int _Level = 2;
        int iRead = 0;
        int iTotal = 0;
        int result;
        int Resume_Handle = 0;
        IntPtr bufPointer = IntPtr.Zero;
        // After one specific failure code the call is retried at level 1, and _Level keeps track
        // of which record layout the buffer then holds.
        result = WindowsAPI.NetShareEnum(pcname, _Level, ref bufPointer, -1, ref iRead, ref iTotal, ref Resume_Handle);
        if (result == 5)
        {
            _Level = 1;
            result = WindowsAPI.NetShareEnum(pcname, _Level, ref bufPointer, -1, ref iRead, ref iTotal, ref Resume_Handle);
        }

        // With no entries or a failed call, no shares are left, so Length reports 0.
        shi = null;
        if (result == 0 && iRead > 0)
        {
            shi = new SHARE_INFO_2[iRead];
            // The struct type and stride must match the level actually returned, or the offsets
            // would land in the middle of records.
            Type type = _Level == 2 ? typeof(SHARE_INFO_2) : typeof(SHARE_INFO_1);
            int iStructSize = Marshal.SizeOf(type);
           
            for (int i = 0; i < iRead; i++)
            {
                IntPtr pNode = new IntPtr(bufPointer.ToInt64() + (i * iStructSize));
                if(_Level==1)
                {
                    SHARE_INFO_1 temp = (SHARE_INFO_1)Marshal.PtrToStructure(pNode, type);
                    // Level-1 records are converted to SHARE_INFO_2 through an explicit cast, so
                    // the array keeps one element type.
                    shi[i]=(SHARE_INFO_2)temp;
                }
                else
                {
                    shi[i]=(SHARE_INFO_2)Marshal.PtrToStructure(pNode, type);
                }
            }
        }
        WindowsAPI.NetApiBufferFree(bufPointer);
    }
}
public class PCSharesEnumerator : System.Collections.IEnumerator
{
    PCShares pcShares;
    int index = -1;
    public PCSharesEnumerator(PCShares pcShares)
    {
        this.pcShares = pcShares;
    }
    public object Current
    {
        get
        {
            return pcShares[index];
        }
    }
    public bool MoveNext()
    {
        // Length is 0 while shi is null, so an empty or never-created PCShares enumerates nothing.
        if (index < pcShares.Length - 1)
        {
            index++;
            return true;
        }
        else
        {
            return false;
        }
    }
    public void Reset()
    {
        index = -1;
    }
}
