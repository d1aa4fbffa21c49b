/*
 * xUnit tests covering four cases. Indexing and enumerating the computer list must give the same
 * names. ALPHA's shares must come back with all level-2 fields. BETA must have only level-1 fields
 * filled. A reused PCShares must be empty after listing GAMMA or an unknown name.
 */
using System.Linq;
using SOLTATOR.Win32;
using Xunit;

namespace SOLTATOR.Net.Tests;

public class NetworkTests
{
    [Fact]
    public void ListsEveryComputerInFileOrder()
    {
        NetWorkPCs pcs = new NetWorkPCs();
        pcs.Create();
        string[] expected = { "ALPHA", "BETA", "GAMMA" };
        // The indexer and the enumerator must both yield the three names in this order.
        Assert.Equal(expected, Enumerable.Range(0, pcs.Length).Select(i => pcs[i]));
        Assert.Equal(expected, pcs.Cast<string>());
    }

    [Fact]
    public void ListsSharesAtLevel2WithEveryField()
    {
        PCShares shares = new PCShares();
        shares.Create("ALPHA");
        SHARE_INFO_2[] expected =
        {
            new SHARE_INFO_2 { shi2_netname = "C$", shi2_type = 2147483648, shi2_remark = "Default share", shi2_max_uses = -1, shi2_path = @"C:\" },
            new SHARE_INFO_2 { shi2_netname = "Public", shi2_type = 0, shi2_remark = "Büro", shi2_max_uses = -1, shi2_path = @"C:\Public" },
            new SHARE_INFO_2 { shi2_netname = "Laser", shi2_type = 1, shi2_remark = "", shi2_max_uses = -1, shi2_path = "" },
        };
        // Struct equality compares every field, so permissions, current uses and password must
        // also be zero or null.
        Assert.Equal(expected, Enumerable.Range(0, shares.Length).Select(i => shares[i]));
    }

    [Fact]
    public void FallsBackToLevel1WhenLevel2IsRefused()
    {
        PCShares shares = new PCShares();
        shares.Create("BETA");
        SHARE_INFO_2[] expected =
        {
            new SHARE_INFO_2 { shi2_netname = "Docs", shi2_type = 0, shi2_remark = "Documents" },
            new SHARE_INFO_2 { shi2_netname = "Fax", shi2_type = 1, shi2_remark = "Floor 2" },
        };
        // The level-2-only fields stay at their defaults here, the shape a conversion from
        // SHARE_INFO_1 gives.
        Assert.Equal(expected, shares.Cast<SHARE_INFO_2>());
    }

    [Fact]
    public void ReusedPCSharesKeepsNoEarlierShares()
    {
        PCShares shares = new PCShares();
        shares.Create("ALPHA");
        foreach (string pc in new[] { "GAMMA", "NOSUCH" })
        {
            shares.Create(pc);
            // A later Create must replace the earlier ALPHA result rather than add to it, for both
            // Length and enumeration.
            Assert.Equal(0, shares.Length);
            Assert.Empty(shares);
        }
    }
}
