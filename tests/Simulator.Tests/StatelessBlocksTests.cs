/*
 * Runs each block without state on a fresh program through Relay.Calc, pushing the inputs in order
 * and reading one result as unsigned or float bits. The cases cover wraparound, zero divisors and
 * selection by index.
 */
using System;
using Owen.ProgrammableRelay;
using Xunit;

namespace Simulator.Tests
{
    /// <summary>
    /// Блоки без состояния: логика, арифметика, преобразования, сравнение и выбор.
    /// </summary>
    public class StatelessBlocksTests {
        [Fact]
        public void BitwiseLogic () {
            Assert.Equal(0b1000u, Relay.Calc(FB.AND2, 0b1100u, 0b1010u));
            Assert.Equal(0b1110u, Relay.Calc(FB.OR2, 0b1100u, 0b1010u));
            Assert.Equal(0b0110u, Relay.Calc(FB.XOR2, 0b1100u, 0b1010u));
            Assert.Equal(0xF0F0F0F0u, Relay.Calc(FB.NOT, 0x0F0F0F0Fu));
        }

        [Fact]
        public void UnsignedArithmetic () {
            // Addition wraps mod 2^32, so 0xFFFFFFFF + 2 = 1. Likewise 3 - 5 gives 0xFFFFFFFE, and
            // 7 / 2 truncates to 3.
            Assert.Equal(1u, Relay.Calc(FB.ADD, 0xFFFFFFFFu, 2u));
            Assert.Equal(0xFFFFFFFEu, Relay.Calc(FB.SUB, 3u, 5u));
            Assert.Equal(42u, Relay.Calc(FB.MUL, 6u, 7u));
            Assert.Equal(3u, Relay.Calc(FB.DIV, 7u, 2u));
            Assert.Equal(1u, Relay.Calc(FB.MOD, 7u, 3u));
        }

        [Fact]
        public void FloatArithmetic () {
            Assert.Equal(3.75f, Relay.CalcFloat(FB.ADD_FLOAT, 1.5f, 2.25f));
            Assert.Equal(-2f, Relay.CalcFloat(FB.SUB_FLOAT, 1f, 3f));
            Assert.Equal(6f, Relay.CalcFloat(FB.MUL_FLOAT, 1.5f, 4f));
            Assert.Equal(3.5f, Relay.CalcFloat(FB.DIV_FLOAT, 7f, 2f));
            Assert.Equal(1024f, Relay.CalcFloat(FB.POW_FLOAT, 2f, 10f));
            Assert.Equal(3.5f, Relay.CalcFloat(FB.ABS_FLOAT, -3.5f));
        }

        [Fact]
        public void ZeroDivisorGivesZero () {
            // A zero divisor yields 0 for integer division, remainder and float division instead
            // of an exception.
            Assert.Equal(0u, Relay.Calc(FB.DIV, 7u, 0u));
            Assert.Equal(0u, Relay.Calc(FB.MOD, 7u, 0u));
            Assert.Equal(0f, Relay.CalcFloat(FB.DIV_FLOAT, 1f, 0f));
        }

        [Fact]
        public void ConversionsAndBitOperations () {
            Assert.Equal(1u, Relay.Calc(FB.TO_BIT, 5u));
            Assert.Equal(0u, Relay.Calc(FB.GET_FIRST_BIT32, 6u));
            // 3.7 truncates to 3.
            Assert.Equal(3u, Relay.Calc(FB.TO_LONG, 3.7f));
            Assert.Equal(7f, Relay.CalcFloat(FB.TO_FLOAT, 7u));
            Assert.Equal(8u, Relay.Calc(FB.LSHIFT32, 1u, 3u));
            Assert.Equal(1u, Relay.Calc(FB.RSHIFT32, 0x80000000u, 31u));
            Assert.Equal(1u, Relay.Calc(FB.EXTRACT32, 0b100u, 2u));
            // Setting bit 3 of 1 to 1 turns 0b0001 into 0b1001.
            Assert.Equal(0b1001u, Relay.Calc(FB.PUTBIT32, 1u, 3u, 1u));
            Assert.Equal(0x80000000u, Relay.Calc(FB.DECODE32, 31u));
            // 0x14 is 0b10100, and the result 4 is the index of its highest set bit.
            Assert.Equal(4u, Relay.Calc(FB.ENCODE32, 0x14u));
        }

        [Fact]
        public void ComparisonAndSelection () {
            Assert.Equal(1u, Relay.Calc(FB.EQ, 4u, 4u));
            // GT compares unsigned, so 0xFFFFFFFF is above 1.
            Assert.Equal(1u, Relay.Calc(FB.GT, 0xFFFFFFFFu, 1u));
            Assert.Equal(0u, Relay.Calc(FB.GT_FLOAT, -1f, 2.5f));
            // Selector 1 picks the last loaded input, 20, and selector 2 picks 10.
            Assert.Equal(20u, Relay.Calc(FB.SEL, 1u, 10u, 20u));
            Assert.Equal(10u, Relay.Calc(FB.SEL, 2u, 10u, 20u));
            // Inputs 10, 20 and 30 come first, then index 0 and count 3. Index 0 picks 30, the
            // last loaded input.
            Assert.Equal(30u, Relay.Calc(FB.SEL_I, 10u, 20u, 30u, 0u, 3u));
        }

        [Fact]
        public void SelIRejectsAnIndexNotBelowTheInputCount () {
            // Index 3 with count 3 is out of range and must throw.
            Assert.Throws<ArgumentException>(() => Relay.Calc(FB.SEL_I, 10u, 20u, 30u, 3u, 3u));
        }
    }
}
