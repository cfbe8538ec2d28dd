/*
 * Moves two variables and two constants through the stack with LOAD, STACK_LOAD32, SWAP, STORE,
 * DUP and STACK_LOAD, then checks the cell labels and the popped values. A theory checks that the
 * three single-argument blocks throw when called with none.
 */
using System;
using System.Linq;
using Owen.ProgrammableRelay;
using Simulator.Properties;
using Xunit;

namespace Simulator.Tests
{
    /// <summary>
    /// Переменные и константы на стэке: LOAD, STORE, STACK_LOAD, STACK_LOAD32, SWAP, DUP.
    /// </summary>
    public class StackTests {
        [Fact]
        public void VariablesAndConstantsPassThroughTheStack () {
            ProgramCode program = new ProgramCode();
            Variable counter = Relay.NewVariable(1, VariableType.INT, 7u);
            Variable level = Relay.NewVariable(2, VariableType.FLOAT, 2.5f);
            Variable copy = Relay.NewVariable(3, VariableType.INT, 0);
            Methods.Blocks[FB.LOAD](program, counter);
            Methods.Blocks[FB.STACK_LOAD32](program, new byte[] { 9, 0, 0, 0 });
            Methods.Blocks[FB.SWAP](program);
            Methods.Blocks[FB.STORE](program, copy);
            Methods.Blocks[FB.DUP](program);
            Methods.Blocks[FB.LOAD](program, level);
            Methods.Blocks[FB.STACK_LOAD](program, 5);
            // Trace, top first: LOAD gives V1, STACK_LOAD32 puts C[9 0 0 0] over it, SWAP brings
            // V1 up, STORE pops it into copy, DUP doubles the constant, then V2 and C[5] are
            // pushed.
            Assert.Equal(new[] { "C[5]", "V2", "C[9 0 0 0]", "C[9 0 0 0]" },
                         program.Stack.Cast<StackCell>().Select(cell => cell.Label));
            Assert.Equal(5u, BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0));
            // level has a FLOAT template, so PopValue gives its single-precision bytes.
            Assert.Equal(2.5f, BitConverter.ToSingle((byte[])program.Stack.PopValue(), 0));
            Assert.Equal(9u, BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0));
            Assert.Equal(9u, BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0));
            // copy now holds the 7 that STORE took from counter.
            Methods.Blocks[FB.LOAD](program, copy);
            Assert.Equal(7u, BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0));
        }

        [Theory]
        [InlineData(FB.LOAD)]
        [InlineData(FB.STORE)]
        [InlineData(FB.STACK_LOAD)]
        public void StackBlocksNeedExactlyOneArgument (FB block) {
            ArgumentException error = Assert.Throws<ArgumentException>(() => Methods.Blocks[block](new ProgramCode()));
            Assert.Equal(Resources.String1, error.Message);
        }
    }
}
