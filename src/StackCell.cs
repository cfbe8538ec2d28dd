namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// Ячейка стэка программы: значение и его метка.
    /// </summary>
    public sealed class StackCell {
    #region Свойства класса

        /// <summary>
        /// Возвращает значение ячейки.
        /// </summary>
        public object Value { get; private set; }
        /// <summary>
        /// Возвращает метку значения.
        /// </summary>
        public string Label { get; private set; }

    #endregion

    #region Предопределенные методы

        /// <summary>
        /// Создает ячейку с заданными значением и меткой.
        /// </summary>
        /// <param name="value">Значение ячейки.</param>
        /// <param name="label">Метка значения.</param>
        public StackCell (object value, string label) {
            Value = value;
            Label = label;
        }

    #endregion
    }
}
