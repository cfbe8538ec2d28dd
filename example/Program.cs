/*
 * Simulates a lamp that a button drives through a TON timer, scanning a made-up clock from 0 to
 * 600 ms in 100 ms steps. Each scan LOADs the button onto the stack held by ProgramCode, runs TON
 * with instance 0 and the clock, STOREs the stack top into the lamp and prints all values, so the
 * three block calls must stay in this order.
 */
using System;
using Owen.ProgrammableRelay;
using Simulator;

namespace Example
{
    /// <summary>
    /// Пример вызывающей программы: лампа загорается через 300 мс после нажатия кнопки (TON).
    /// </summary>
    public static class Program {
        /// <summary>
        /// Выполняет несколько прогонов программы по выдуманным часам и печатает результаты.
        /// </summary>
        public static void Main () {
            ProgramCode program = new ProgramCode();
            Variable button = new Variable(1, new VariableTemplate(VariableType.BOOL));
            Variable lamp = new Variable(2, new VariableTemplate(VariableType.BOOL));
            Variable preset = new Variable(3, new VariableTemplate(VariableType.INT));
            preset.ValueSimulator = 300u;
            program.Generator.Instances.Add(new FunctionalBlockInstance(preset,
                new Variable(4, new VariableTemplate(VariableType.BOOL)),
                new Variable(5, new VariableTemplate(VariableType.INT))));
            CallbackValue<uint> elapsed = new CallbackValue<uint>();
            for (uint time = 0; time <= 600; time += 100) {
                // The button is high at 100, 200, 300 and 400 ms and low at every other step.
                button.ValueSimulator = time >= 100 && time < 500 ? 1u : 0u;
                Methods.Blocks[FB.LOAD](program, button);
                Methods.Blocks[FB.TON](program, 0, time, elapsed, null);
                Methods.Blocks[FB.STORE](program, lamp);
                Console.WriteLine("t = {0} мс: кнопка {1}, прошло {2} мс, лампа {3}", time, button.ValueSimulator,
                                  elapsed.Argument, BitConverter.ToUInt32((byte[])lamp.ValueSimulator, 0));
            }
        }
    }
}
