namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// Типы значений переменных реле.
    /// </summary>
    public enum VariableType {
        BOOL,
        INT,
        FLOAT
    }
}
