/*
 * Checks PID_EX through one instance of 13 integer slots and a 20-byte data block, scanning three
 * times on a shared program. The first scan runs with the first-run flag set, and the second
 * computes from the state the first left. The third, with the forward flag false, must leave every
 * slot and the stored time untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Owen.ProgrammableRelay;
using Xunit;

namespace Simulator.Tests
{
    /// <summary>
    /// Регулятор PID_EX через заглушку библиотеки устройства.
    /// </summary>
    public class PidTests {
        /// <summary>
        /// Данные блока: Kp = 2, Ti = 10, Td = 1, интеграл и время прошлого прогона.
        /// </summary>
        /// <returns></returns>
        private static byte[] Gains () {
            // Floats at offsets 0, 4 and 8 hold Kp, Ti and Td; bytes 12 and 16 start zeroed and
            // receive the integral and the last scan time.
            byte[] data = new byte[20];
            BitConverter.GetBytes(2f).CopyTo(data, 0);
            BitConverter.GetBytes(10f).CopyTo(data, 4);
            BitConverter.GetBytes(1f).CopyTo(data, 8);
            return data;
        }
        /// <summary>
        /// Выполняет один прогон PID_EX и возвращает его выход.
        /// </summary>
        private static float Scan (ProgramCode program, int pid, bool forward, byte[] data, float pv, float sp, uint time) {
            // Inputs 1u, pv and sp go onto the stack in that order, and the unsigned result is
            // read back as float bits.
            return BitConverter.UInt32BitsToSingle(
                Relay.Step(program, FB.PID_EX, new object[] { 1u, pv, sp }, pid, forward, data, time));
        }

        [Fact]
        public void PidRegulatesFromPvAndSpAndKeepsItsState () {
            ProgramCode program = new ProgramCode();
            int pid = Relay.AddInstance(program, Enumerable.Repeat<object>(0, 13).ToArray());
            ReadOnlyCollection<Variable> variables = program.Generator.Instances[pid].GetVariables();
            byte[] data = Gains();
            Methods.SetFirstRun(true);
            try {
                // 2 * (10 - 4): no time has passed on the first scan.
                Assert.Equal(12f, Scan(program, pid, true, data, 4f, 10f, 100u), 4);
            } finally {
                Methods.SetFirstRun(false);
            }
            // e = 4, dt = 10, integral 40 / Ti 10 = 4, Td * (6 - 4) / 10 = 0.2: 2 * (4 + 4 - 0.2).
            Assert.Equal(15.6f, Scan(program, pid, true, data, 6f, 10f, 110u), 4);
            Assert.Equal(6f, variables[3].ValueSimulator);
            Assert.Equal(4f, variables[4].ValueSimulator);
            Assert.Equal(2f, variables[8].ValueSimulator);
            Assert.Equal(40f, BitConverter.ToSingle(data, 12));
            object[] before = variables.Select(variable => variable.ValueSimulator).ToArray();
            // Output 0 with forward false, while the slots and the stored time keep their values
            // from the 110 ms scan.
            Assert.Equal(0f, Scan(program, pid, false, data, 8f, 10f, 120u));
            Assert.Equal(before, variables.Select(variable => variable.ValueSimulator));
            Assert.Equal(110u, BitConverter.ToUInt32(data, 16));
        }
    }
}
