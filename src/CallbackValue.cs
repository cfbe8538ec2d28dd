namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// Значение, которое функциональный блок возвращает вызывающему через аргумент.
    /// </summary>
    /// <typeparam name="T">Тип значения.</typeparam>
    public sealed class CallbackValue<T> {
        /// <summary>
        /// Возвращает или задает значение.
        /// </summary>
        public T Argument { get; set; }
    }
}
