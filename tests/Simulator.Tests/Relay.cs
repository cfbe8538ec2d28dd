using System;
using Owen.ProgrammableRelay;
using Simulator;
using Xunit;

// Methods.FirstRun is static: TOF and PID_EX read it and their tests set it, so no two tests run
// at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Simulator.Tests
{
    /// <summary>
    /// Выполняет блоки так, как это делает вызывающая программа.
    /// </summary>
    internal static class Relay {
        /// <summary>
        /// Кладет константы на стэк блоками STACK_LOAD и STACK_LOAD32.
        /// </summary>
        /// <param name="program">Программа.</param>
        /// <param name="constants">Константы в порядке загрузки.</param>
        public static void Push (ProgramCode program, params object[] constants) {
            foreach (object constant in constants)
                Methods.Blocks[constant is byte[] ? FB.STACK_LOAD32 : FB.STACK_LOAD](program, constant);
        }
        /// <summary>
        /// Кладет входы на стэк, выполняет блок и снимает его результат как беззнаковое целое.
        /// </summary>
        /// <param name="program">Программа.</param>
        /// <param name="block">Тип блока.</param>
        /// <param name="inputs">Входы в порядке загрузки.</param>
        /// <param name="args">Аргументы блока.</param>
        /// <returns></returns>
        public static uint Step (ProgramCode program, FB block, object[] inputs, params object[] args) {
            Push(program, inputs);
            Methods.Blocks[block](program, args);
            return BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0);
        }
        /// <summary>
        /// Выполняет блок без состояния на новой программе.
        /// </summary>
        /// <param name="block">Тип блока.</param>
        /// <param name="inputs">Входы в порядке загрузки.</param>
        /// <returns></returns>
        public static uint Calc (FB block, params object[] inputs) {
            return Step(new ProgramCode(), block, inputs);
        }
        /// <summary>
        /// Выполняет блок без состояния и читает результат как вещественное число.
        /// </summary>
        /// <param name="block">Тип блока.</param>
        /// <param name="inputs">Входы в порядке загрузки.</param>
        /// <returns></returns>
        public static float CalcFloat (FB block, params object[] inputs) {
            return BitConverter.UInt32BitsToSingle(Calc(block, inputs));
        }
        /// <summary>
        /// Создает переменную заданного типа и значения.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <param name="type">Тип значения.</param>
        /// <param name="value">Значение.</param>
        /// <returns></returns>
        public static Variable NewVariable (int id, VariableType type, object value) {
            Variable variable = new Variable(id, new VariableTemplate(type));
            variable.ValueSimulator = value;
            return variable;
        }
        /// <summary>
        /// Добавляет в программу экземпляр блока с целыми переменными и возвращает его номер.
        /// </summary>
        /// <param name="program">Программа.</param>
        /// <param name="values">Начальные значения переменных по слотам.</param>
        /// <returns></returns>
        public static int AddInstance (ProgramCode program, params object[] values) {
            Variable[] variables = new Variable[values.Length];
            for (int i = 0; i < values.Length; i++)
                variables[i] = NewVariable(i, VariableType.INT, values[i]);
            program.Generator.Instances.Add(new FunctionalBlockInstance(variables));
            return program.Generator.Instances.Count - 1;
        }
    }
}
