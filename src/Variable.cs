namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// Переменная программы или экземпляра функционального блока.
    /// </summary>
    public sealed class Variable {
    #region Свойства класса

        /// <summary>
        /// Возвращает идентификатор переменной.
        /// </summary>
        public int Id { get; private set; }
        /// <summary>
        /// Возвращает шаблон переменной.
        /// </summary>
        public VariableTemplate Template { get; private set; }
        /// <summary>
        /// Возвращает или задает значение переменной в симуляторе.
        /// </summary>
        public object ValueSimulator { get; set; }
        /// <summary>
        /// Возвращает или задает флаг того, что значение задано извне.
        /// </summary>
        public bool IsSettingOutside { get; set; }

    #endregion

    #region Предопределенные методы

        /// <summary>
        /// Создает переменную с нулевым значением.
        /// </summary>
        /// <param name="id">Идентификатор переменной.</param>
        /// <param name="template">Шаблон переменной.</param>
        public Variable (int id, VariableTemplate template) {
            Id = id;
            Template = template;
            ValueSimulator = 0;
        }

    #endregion
    }
}
