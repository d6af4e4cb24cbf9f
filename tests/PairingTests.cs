/*
 * Drives the view model's pairing commands on readings added straight to UnsortedData and checks
 * the three lists after each step. The reading at UnsortedSelected moves into SortedDataForward or
 * SortedDataBack, and ForwardSelected or BackSelected chooses the pair it joins. A refusal shows
 * an error box, and its command task finishes only after OK is clicked. The removal commands send
 * real readings back to UnsortedData and keep the two sorted lists the same length.
 */
using Avalonia.Headless.XUnit;
using SmartProtocol5.Models;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace SmartProtocol5.Tests;

public class PairingTests
{
    /// <summary>
    /// Measurement does not override Equals, so the asserts below compare readings by reference.
    /// </summary>
    private static Measurement Reading(int fiber, int wavelength, double value)
        => new Measurement { Cable = 1, Fiber = fiber, Wavelength = wavelength, Value = value };

    [AvaloniaFact]
    public async Task ReadingsArePairedByDirection()
    {
        var (window, vm) = User.OpenMainWindow();
        var a1310 = Reading(1, 1310, -0.31);
        var b1310 = Reading(1, 1310, -0.32);
        var a1550 = Reading(1, 1550, -0.51);
        var b1550 = Reading(1, 1550, -0.52);
        var c1550 = Reading(2, 1550, -0.61);
        var c1310 = Reading(2, 1310, -0.62);
        foreach (var m in new[] { a1310, b1310, a1550, b1550, c1550, c1310 })
        {
            vm.UnsortedData.Add(m);
        }

        // With no pair selected, each side starts a new pair whose other side is a placeholder.
        vm.UnsortedSelected = vm.UnsortedData.IndexOf(a1310);
        await vm.AddValueForwardCommand(null!);
        vm.UnsortedSelected = vm.UnsortedData.IndexOf(b1550);
        await vm.AddValueBackCommand(null!);
        // The placeholders are created by the commands, so the expected arrays read them back out
        // of the lists.
        Assert.Equal(new[] { a1310, vm.SortedDataForward[1] }, vm.SortedDataForward);
        Assert.Equal(new[] { vm.SortedDataBack[0], b1550 }, vm.SortedDataBack);
        Assert.True(vm.SortedDataBack[0].IsEmpty && vm.SortedDataForward[1].IsEmpty);

        // Into the empty side of the selected pair, whichever side of it is selected.
        vm.UnsortedSelected = vm.UnsortedData.IndexOf(b1310);
        // Pair 0 is selected through its forward side, yet the back command fills its empty back
        // side.
        vm.ForwardSelected = 0;
        await vm.AddValueBackCommand(null!);
        vm.UnsortedSelected = vm.UnsortedData.IndexOf(a1550);
        // Pair 1 is selected through its back side, and b1550 already sits there, so the forward
        // command fills the empty forward side.
        vm.BackSelected = 1;
        await vm.AddValueForwardCommand(null!);
        Assert.Equal(new[] { a1310, a1550 }, vm.SortedDataForward);
        Assert.Equal(new[] { b1310, b1550 }, vm.SortedDataBack);
        // Each placed reading leaves UnsortedData, so only the fiber 2 readings remain.
        Assert.Equal(new[] { c1550, c1310 }, vm.UnsortedData);
        // Placing a reading clears both sorted-list selections.
        Assert.Equal((-1, -1), (vm.ForwardSelected, vm.BackSelected));

        // An occupied side and a wavelength that differs from the partner's are refused.
        vm.UnsortedSelected = vm.UnsortedData.IndexOf(c1550);
        // Pair 1 holds a1550 and b1550, so no side of it is free.
        vm.ForwardSelected = 1;
        var refused = vm.AddValueForwardCommand(null!);
        // The message is read while the command still waits on the box.
        Assert.Equal("Position is not empty", User.ErrorBoxMessage(window));
        User.Click(window, "OK");
        await refused;
        vm.UnsortedSelected = vm.UnsortedData.IndexOf(c1550);
        // No pair is selected now, so c1550 starts pair 2 with a placeholder back side.
        await vm.AddValueForwardCommand(null!);
        vm.UnsortedSelected = vm.UnsortedData.IndexOf(c1310);
        // Pair 2's back side is empty, but its forward reading is at 1550 nm, so c1310 is refused
        // on wavelength.
        vm.ForwardSelected = 2;
        refused = vm.AddValueBackCommand(null!);
        Assert.Equal("Wavelengths do not match", User.ErrorBoxMessage(window));
        User.Click(window, "OK");
        await refused;
        Assert.Equal(new[] { a1310, a1550, c1550 }, vm.SortedDataForward);
        Assert.Equal(new[] { b1310, b1550, vm.SortedDataBack[2] }, vm.SortedDataBack);
        Assert.True(vm.SortedDataBack[2].IsEmpty);
        Assert.Equal(new[] { c1310 }, vm.UnsortedData);
    }

    [AvaloniaFact]
    public void RemovedReadingsGoBackUnsortedAndPairsStayAligned()
    {
        var (_, vm) = User.OpenMainWindow();
        var a1 = Reading(1, 1310, -0.31);
        var b1 = Reading(1, 1310, -0.32);
        var a2 = Reading(2, 1550, -0.51);
        var b2 = Reading(2, 1550, -0.52);
        var a3 = Reading(3, 1310, -0.61);
        var b4 = Reading(4, 1550, -0.72);
        // Two full pairs, one pair with only a forward value and one with only a back value.
        foreach (var (forward, back) in new[] { (a1, b1), (a2, b2), (a3, Measurement.Empty()), (Measurement.Empty(), b4) })
        {
            vm.SortedDataForward.Add(forward);
            vm.SortedDataBack.Add(back);
        }

        // A value leaves a placeholder while its partner stays; the last value of a pair takes the row.
        vm.ForwardSelected = 0;
        // Removing a1 leaves a placeholder at forward 0 while b1 stays in the pair.
        vm.RemoveValueCommand(null!);
        Assert.True(vm.SortedDataForward[0].IsEmpty);
        Assert.Same(b1, vm.SortedDataBack[0]);
        vm.BackSelected = 0;
        // Removing b1 leaves pair 0 with no real value, so its row goes and the later pairs move
        // up by one.
        vm.RemoveValueCommand(null!);
        Assert.Equal(new[] { a2, a3, vm.SortedDataForward[2] }, vm.SortedDataForward);
        Assert.Equal(new[] { b2, vm.SortedDataBack[1], b4 }, vm.SortedDataBack);

        // A pair takes its row, and a placeholder does not go back.
        vm.ForwardSelected = 1;
        // Pair 1 is now a3 with a placeholder: only a3 returns, appended after a1 and b1.
        vm.RemovePairCommand(null!);
        Assert.Equal(new[] { a1, b1, a3 }, vm.UnsortedData);
        Assert.Equal(new[] { a2, vm.SortedDataForward[1] }, vm.SortedDataForward);
        Assert.Equal(new[] { b2, b4 }, vm.SortedDataBack);

        // The remaining real values a2, b2 and b4 are appended, and the placeholder is dropped.
        vm.RemoveAllCommand(null!);
        Assert.Empty(vm.SortedDataForward);
        Assert.Empty(vm.SortedDataBack);
        Assert.Equal(new[] { a1, b1, a3, a2, b2, b4 }, vm.UnsortedData);
    }
}
