using System.Collections.Generic;

namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// Генератор программы, хранящий экземпляры ее функциональных блоков.
    /// </summary>
    public sealed class CodeGenerator {
        /// <summary>
        /// Возвращает экземпляры функциональных блоков программы; номер экземпляра получают
        /// блоки с состоянием в первом аргументе.
        /// </summary>
        public List<FunctionalBlockInstance> Instances { get; } = new List<FunctionalBlockInstance>();
    }
}
