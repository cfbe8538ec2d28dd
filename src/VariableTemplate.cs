namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// Шаблон переменной, задающий тип ее значения.
    /// </summary>
    public sealed class VariableTemplate {
    #region Свойства класса

        /// <summary>
        /// Возвращает тип значения переменной.
        /// </summary>
        public VariableType ValueType { get; private set; }

    #endregion

    #region Предопределенные методы

        /// <summary>
        /// Создает шаблон с заданным типом значения.
        /// </summary>
        /// <param name="valueType">Тип значения переменной.</param>
        public VariableTemplate (VariableType valueType) {
            ValueType = valueType;
        }

    #endregion
    }
}
