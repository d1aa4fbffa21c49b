/*
 * Prints each computer found on the network, followed by one indented, tab-separated line per
 * share.
 */
using System;
using SOLTATOR.Net;
using SOLTATOR.Win32;

NetWorkPCs pcs = new NetWorkPCs();
pcs.Create();
PCShares shares = new PCShares();
foreach (string pc in pcs)
{
    Console.WriteLine(pc);
    shares.Create(pc);
    foreach (SHARE_INFO_2 share in shares)
    {
        Console.WriteLine($"    {share.shi2_netname}\t{share.shi2_type}\t{share.shi2_remark}\t{share.shi2_path}");
    }
}
