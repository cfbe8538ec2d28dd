using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// Экземпляр функционального блока, хранящий его состояние в переменных.
    /// </summary>
    public sealed class FunctionalBlockInstance {
    #region Переменные класса

        /// <summary>
        /// Переменные экземпляра в порядке их слотов.
        /// </summary>
        private readonly ReadOnlyCollection<Variable> variables;

    #endregion

    #region Предопределенные методы

        /// <summary>
        /// Создает экземпляр с заданными переменными.
        /// </summary>
        /// <param name="variables">Переменные экземпляра в порядке их слотов.</param>
        public FunctionalBlockInstance (params Variable[] variables) {
            this.variables = new ReadOnlyCollection<Variable>(new List<Variable>(variables));
        }

    #endregion

    #region Пользовательские методы

        /// <summary>
        /// Возвращает переменные экземпляра в порядке их слотов.
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<Variable> GetVariables () {
            return variables;
        }

    #endregion
    }
}
