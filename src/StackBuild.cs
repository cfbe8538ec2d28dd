using System;
using System.Collections;

namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// Стэк значений программы, состоящий из ячеек <see cref="StackCell"/>.
    /// </summary>
    public sealed class StackBuild : Stack {
    #region Пользовательские методы

        /// <summary>
        /// Кладет на стэк новую ячейку со значением и меткой.
        /// </summary>
        /// <param name="value">Значение: переменная, константа или массив байт.</param>
        /// <param name="label">Метка значения.</param>
        public void PushValue (object value, string label) {
            Push(new StackCell(value, label));
        }
        /// <summary>
        /// Снимает ячейку со стэка и возвращает ее значение в виде четырех байт (младший байт
        /// первым); массив байт возвращается как есть.
        /// </summary>
        /// <returns></returns>
        public object PopValue () {
            object value = ((StackCell)Pop()).Value;
            Variable variable = value as Variable;
            if (variable != null)
                return ToBytes(variable.ValueSimulator, variable.Template.ValueType == VariableType.FLOAT);
            return ToBytes(value, value is float || value is double);
        }
        /// <summary>
        /// Переводит значение в четыре байта: вещественное или беззнаковое целое.
        /// </summary>
        /// <param name="value">Значение.</param>
        /// <param name="isFloat">Флаг того, что значение вещественное.</param>
        /// <returns></returns>
        private static byte[] ToBytes (object value, bool isFloat) {
            byte[] bytes = value as byte[];
            if (bytes != null)
                return bytes;
            if (isFloat)
                return BitConverter.GetBytes(Convert.ToSingle(value));
            return BitConverter.GetBytes(unchecked((uint)Convert.ToInt64(value)));
        }

    #endregion
    }
}
