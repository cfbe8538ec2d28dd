/*
 * Runs triggers, counters and the WFB/RFB pair against instances added to one program. Each
 * Relay.Step pushes the inputs, runs the block with the instance number and pops one unsigned
 * result. State carries between calls only through the instance slots, so the expected outputs
 * depend on the order of the steps.
 */
using System;
using System.Collections.ObjectModel;
using Owen.ProgrammableRelay;
using Xunit;

namespace Simulator.Tests
{
    /// <summary>
    /// Триггеры, счетчики и переменные экземпляра блока, доступные извне.
    /// </summary>
    public class StatefulBlocksTests {
        [Fact]
        public void TriggersAndCountersKeepStateInTheirInstance () {
            ProgramCode program = new ProgramCode();
            int rs = Relay.AddInstance(program, 0, 0);
            Assert.Equal(1u, Relay.Step(program, FB.RS, new object[] { 0u, 1u }, rs));
            Assert.Equal(1u, Relay.Step(program, FB.RS, new object[] { 0u, 0u }, rs));
            int sr = Relay.AddInstance(program, 0, 1);
            Assert.Equal(0u, Relay.Step(program, FB.SR, new object[] { 0u, 1u }, sr));
            int dtrig = Relay.AddInstance(program, 0, 0);
            // The result takes the second input only when the third rises from 0 to 1. With the
            // third held at 1 and then 0 it keeps 1, and the next rise loads 0.
            Assert.Equal(1u, Relay.Step(program, FB.DTRIG, new object[] { 0u, 1u, 1u, 0u }, dtrig));
            Assert.Equal(1u, Relay.Step(program, FB.DTRIG, new object[] { 0u, 0u, 1u, 0u }, dtrig));
            Assert.Equal(1u, Relay.Step(program, FB.DTRIG, new object[] { 0u, 0u, 0u, 0u }, dtrig));
            Assert.Equal(0u, Relay.Step(program, FB.DTRIG, new object[] { 0u, 0u, 1u, 0u }, dtrig));
            int rtrig = Relay.AddInstance(program, 0);
            Assert.Equal(1u, Relay.Step(program, FB.RTRIG, new object[] { 1u }, rtrig));
            Assert.Equal(0u, Relay.Step(program, FB.RTRIG, new object[] { 1u }, rtrig));
            int ftrig = Relay.AddInstance(program, 0);
            Assert.Equal(0u, Relay.Step(program, FB.FTRIG, new object[] { 1u }, ftrig));
            Assert.Equal(1u, Relay.Step(program, FB.FTRIG, new object[] { 0u }, ftrig));
            int ctu = Relay.AddInstance(program, 5u, 0, 0);
            // Inputs 1, 1, 0, 1 contain two rises, so slot 2 reaches 2, below the 5 in slot 0, and
            // no pulse occurs.
            foreach (uint input in new uint[] { 1, 1, 0, 1 })
                Assert.Equal(0u, Relay.Step(program, FB.CTU, new object[] { input }, ctu));
            Assert.Equal((ushort)2, program.Generator.Instances[ctu].GetVariables()[2].ValueSimulator);
            int ctud = Relay.AddInstance(program, 0, 0, 0, 10u);
            Assert.Equal(1u, Relay.Step(program, FB.CTUD, new object[] { 1u, 0u, 0u }, ctud));
            Assert.Equal(0u, Relay.Step(program, FB.CTUD, new object[] { 0u, 1u, 0u }, ctud));
            // All inputs go low so the second input can rise again; this result is not checked.
            Relay.Step(program, FB.CTUD, new object[] { 0u, 0u, 0u }, ctud);
            // Counting down from 0 wraps to 65535, so the count is 16 bits wide.
            Assert.Equal(65535u, Relay.Step(program, FB.CTUD, new object[] { 0u, 1u, 0u }, ctud));
            // With the third input high the result is 10, the value in slot 3, even though the
            // first input rose.
            Assert.Equal(10u, Relay.Step(program, FB.CTUD, new object[] { 1u, 0u, 1u }, ctud));
        }

        [Fact]
        public void ResetWinsInRsAndSetWinsInSr () {
            ProgramCode program = new ProgramCode();
            int rs = Relay.AddInstance(program, 0, 1);
            // Both inputs high: RS gives 0 from a starting slot value of 1, and SR below gives 1
            // from 0.
            Assert.Equal(0u, Relay.Step(program, FB.RS, new object[] { 1u, 1u }, rs));
            int sr = Relay.AddInstance(program, 0, 0);
            Assert.Equal(1u, Relay.Step(program, FB.SR, new object[] { 1u, 1u }, sr));
        }

        [Fact]
        public void CtuPulsesOnceAtItsThresholdAndStartsAgain () {
            ProgramCode program = new ProgramCode();
            int ctu = Relay.AddInstance(program, 3u, 0, (ushort)2);
            // A count of 2 plus one rise reaches the 3 in slot 0, giving output 1 and slot 2 back
            // at 0. The next scan, with the input still high, adds no rise.
            Assert.Equal(1u, Relay.Step(program, FB.CTU, new object[] { 1u }, ctu));
            Assert.Equal((ushort)0, program.Generator.Instances[ctu].GetVariables()[2].ValueSimulator);
            Assert.Equal(0u, Relay.Step(program, FB.CTU, new object[] { 1u }, ctu));
        }

        [Fact]
        public void WfbAndRfbReachAnInstanceFromOutside () {
            ProgramCode program = new ProgramCode();
            FunctionalBlockInstance instance = new FunctionalBlockInstance(
                Relay.NewVariable(0, VariableType.FLOAT, 0f), Relay.NewVariable(1, VariableType.INT, 0));
            ReadOnlyCollection<Variable> variables = instance.GetVariables();
            Relay.Push(program, 2.5f);
            // WFB pops the stack top into the slot given by the last argument, keeping the pushed
            // float itself, and marks the slot as set from outside.
            Methods.Blocks[FB.WFB](program, instance, 0);
            Relay.Push(program, 7u);
            Methods.Blocks[FB.WFB](program, instance, 1);
            Assert.True(variables[0].IsSettingOutside);
            Assert.Equal(2.5f, variables[0].ValueSimulator);
            Assert.Equal(7u, variables[1].ValueSimulator);
            Methods.Blocks[FB.RFB](program, instance, 0);
            Assert.Equal(2.5f, BitConverter.ToSingle((byte[])program.Stack.PopValue(), 0));
            Methods.Blocks[FB.RFB](program, instance, 1);
            Assert.Equal(7u, BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0));
        }
    }
}
