/*
 * Drives TP, TON, TOF and BLINK with explicit clock values, collecting through the callback the
 * times each start reports and through CallbackValue the elapsed time. PERIODSK32 is checked from
 * its three stack inputs alone. The first-run flag is cleared first so TOF follows its normal
 * path, and the second test covers the first-run case.
 */
using System;
using System.Collections.Generic;
using Owen.ProgrammableRelay;
using Xunit;

namespace Simulator.Tests
{
    /// <summary>
    /// Таймеры: TP, TON, TOF, BLINK, PERIODSK32.
    /// </summary>
    public class TimerTests {
        [Fact]
        public void TimersCountTheClockGivenInTheirArguments () {
            Methods.SetFirstRun(false);
            ProgramCode program = new ProgramCode();
            CallbackValue<uint> elapsed = new CallbackValue<uint>();
            List<uint> started = new List<uint>();
            Action<uint> callback = started.Add;
            int tp = Relay.AddInstance(program, 100u, 0, 0u, 0);
            Assert.Equal(1u, Relay.Step(program, FB.TP, new object[] { 1u }, tp, 1000u, elapsed, callback));
            Assert.Equal(1u, Relay.Step(program, FB.TP, new object[] { 0u }, tp, 1050u, elapsed, callback));
            Assert.Equal(50u, elapsed.Argument);
            // At 1100 the 100 ms pulse has run out, so the output drops although the input is high
            // again.
            Assert.Equal(0u, Relay.Step(program, FB.TP, new object[] { 1u }, tp, 1100u, elapsed, null));
            Assert.Equal(100u, elapsed.Argument);
            int ton = Relay.AddInstance(program, 100u, 0, 0u);
            // The clock wraps: 84 - 0xFFFFFFF0 mod 2^32 is 100, which reaches the preset.
            Assert.Equal(0u, Relay.Step(program, FB.TON, new object[] { 1u }, ton, 0xFFFFFFF0u, elapsed, callback));
            Assert.Equal(1u, Relay.Step(program, FB.TON, new object[] { 1u }, ton, 84u, elapsed, callback));
            Assert.Equal(100u, elapsed.Argument);
            int tof = Relay.AddInstance(program, 100u, 0, 0u);
            Assert.Equal(1u, Relay.Step(program, FB.TOF, new object[] { 1u }, tof, 1000u, elapsed, callback));
            Assert.Equal(1u, Relay.Step(program, FB.TOF, new object[] { 0u }, tof, 1010u, elapsed, callback));
            // 100 ms after the input fell at 1010, the output turns off.
            Assert.Equal(0u, Relay.Step(program, FB.TOF, new object[] { 0u }, tof, 1110u, elapsed, callback));
            // The callback ran three times, each time with 100.
            Assert.Equal(new uint[] { 100, 100, 100 }, started);
            CallbackValue<uint> second = new CallbackValue<uint>();
            int blink = Relay.AddInstance(program, 10u, 20u, 0u, 0);
            started.Clear();
            Assert.Equal(0u, Relay.Step(program, FB.BLINK, new object[] { 1u }, blink, 0u, elapsed, second, callback));
            // Phases: off for slot 0's 10 ms from 0 to 10, on for slot 1's 20 ms from 10 to 30,
            // then off again. At 12 ms 18 remain, and at 33 ms 7 remain.
            Assert.Equal(1u, Relay.Step(program, FB.BLINK, new object[] { 1u }, blink, 12u, elapsed, second, callback));
            Assert.Equal(0u, Relay.Step(program, FB.BLINK, new object[] { 1u }, blink, 33u, elapsed, second, callback));
            // Each switch reports the time left in the phase it starts.
            Assert.Equal(new uint[] { 10, 18, 7 }, started);
            // With 20 and 10 fixed, time 15 gives 1 and time 25 gives 0, and no instance is used.
            Assert.Equal(1u, Relay.Step(program, FB.PERIODSK32, new object[] { 20u, 10u, 15u }));
            Assert.Equal(0u, Relay.Step(program, FB.PERIODSK32, new object[] { 20u, 10u, 25u }));
        }

        [Fact]
        public void TofIsOffOnTheFirstScanWithALowInput () {
            ProgramCode program = new ProgramCode();
            int tof = Relay.AddInstance(program, 100u, 0, 0u);
            Methods.SetFirstRun(true);
            try {
                Assert.Equal(0u, Relay.Step(program, FB.TOF, new object[] { 0u }, tof, 5u, new CallbackValue<uint>(), null));
            } finally {
                Methods.SetFirstRun(false);
            }
        }
    }
}
