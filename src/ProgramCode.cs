namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// Программа реле, выполняемая в симуляторе.
    /// </summary>
    public sealed class ProgramCode {
        /// <summary>
        /// Возвращает стэк значений программы.
        /// </summary>
        public StackBuild Stack { get; } = new StackBuild();
        /// <summary>
        /// Возвращает генератор, хранящий экземпляры функциональных блоков.
        /// </summary>
        public CodeGenerator Generator { get; } = new CodeGenerator();
    }
}
