using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using Simulator.Properties;
using Owen.ProgrammableRelay;

namespace Simulator
{
    /// <summary>
    /// Класс реализует выполнение функциональных блоков.
    /// </summary>
    public sealed class Methods {
    #region Переменные класса

        /// <summary>
        /// The map is built once when the type is first used and is shared by every program run;
        /// each block type maps to one handler.
        /// </summary>
        private static Dictionary<FB, FunctionalBlock> methods = Initialize();

        /// <summary>
        /// Значение, задаваемое для данного ФБ в run-time.
        /// </summary>
        public const uint TimerWorked = 4147200000;

        /// <summary>
        /// Флаг того, что прогон является первым.
        /// </summary>
        private static bool first_run;

    #endregion

    #region Свойства класса

        /// <summary>
        /// Возвращает флаг того, что прогон является первым.
        /// </summary>
        public static bool FirstRun {
            get { return first_run; }
        }
        /// <summary>
        /// Возвращает карту с методами, выполняющими функциональные блоки.
        /// </summary>
        public static Dictionary<FB, FunctionalBlock> Blocks {
            get { return methods; }
        }

    #endregion

    #region Предопределенные методы

        /// <summary>
        /// Предопределенный конструктор.
        /// </summary>
        private Methods () {
        }

    #endregion

    #region Пользовательские методы

        /// <summary>
        /// Задает карту методов, выполняющих функциональные блоки.
        /// </summary>
        /// <returns></returns>
        private static Dictionary<FB, FunctionalBlock> Initialize () {
            Dictionary<FB, FunctionalBlock> map = new Dictionary<FB, FunctionalBlock>();
            map.Add(FB.LOAD, new FunctionalBlock(Load));
            map.Add(FB.STORE, new FunctionalBlock(Store));
            map.Add(FB.STACK_LOAD, new FunctionalBlock(StackLoad));
            // Both stack-load block types share one handler, because it works out from the
            // argument whether the constant is an array or a single value.
            map.Add(FB.STACK_LOAD32, new FunctionalBlock(StackLoad));
            map.Add(FB.TO_BIT, new FunctionalBlock(ToBit));
            map.Add(FB.GET_FIRST_BIT32, new FunctionalBlock(FirstBit));
            map.Add(FB.TO_LONG, new FunctionalBlock(FloatToLong));
            map.Add(FB.TO_FLOAT, new FunctionalBlock(LongToFloat));
            map.Add(FB.AND2, new FunctionalBlock(And2));
            map.Add(FB.NOT, new FunctionalBlock(Not));
            map.Add(FB.OR2, new FunctionalBlock(Or2));
            map.Add(FB.XOR2, new FunctionalBlock(Xor));
            map.Add(FB.ADD, new FunctionalBlock(Add));
            map.Add(FB.ADD_FLOAT, new FunctionalBlock(AddFloat));
            map.Add(FB.SUB, new FunctionalBlock(Sub));
            map.Add(FB.SUB_FLOAT, new FunctionalBlock(SubFloat));
            map.Add(FB.MUL, new FunctionalBlock(Mul));
            map.Add(FB.MUL_FLOAT, new FunctionalBlock(MulFloat));
            map.Add(FB.DIV, new FunctionalBlock(Div));
            map.Add(FB.DIV_FLOAT, new FunctionalBlock(DivFloat));
            map.Add(FB.MOD, new FunctionalBlock(Mod));
            map.Add(FB.POW_FLOAT, new FunctionalBlock(PowFloat));
            map.Add(FB.LSHIFT32, new FunctionalBlock(Lshift));
            map.Add(FB.RSHIFT32, new FunctionalBlock(Rshift));
            map.Add(FB.SWAP, new FunctionalBlock(Swap));
            map.Add(FB.DUP, new FunctionalBlock(Dup));
            map.Add(FB.EXTRACT32, new FunctionalBlock(Extract));
            map.Add(FB.PUTBIT32, new FunctionalBlock(Putbit));
            map.Add(FB.DECODE32, new FunctionalBlock(Decode32));
            map.Add(FB.ENCODE32, new FunctionalBlock(Code32));
            map.Add(FB.ABS_FLOAT, new FunctionalBlock(AbsFloat));
            map.Add(FB.EQ, new FunctionalBlock(EQ));
            map.Add(FB.GT, new FunctionalBlock(GT));
            map.Add(FB.GT_FLOAT, new FunctionalBlock(GTFloat));
            map.Add(FB.SEL, new FunctionalBlock(Sel));
            map.Add(FB.RS, new FunctionalBlock(RS));
            map.Add(FB.SR, new FunctionalBlock(SR));
            map.Add(FB.DTRIG, new FunctionalBlock(Dtrig));
            map.Add(FB.RTRIG, new FunctionalBlock(Rtrig));
            map.Add(FB.FTRIG, new FunctionalBlock(Ftrig));
            map.Add(FB.CTU, new FunctionalBlock(Ctu));
            map.Add(FB.CTUD, new FunctionalBlock(Ctud));
            map.Add(FB.TP, new FunctionalBlock(TP));
            map.Add(FB.BLINK, new FunctionalBlock(Blink));
            map.Add(FB.TOF, new FunctionalBlock(Tof));
            map.Add(FB.TON, new FunctionalBlock(Ton));
            map.Add(FB.PERIODSK32, new FunctionalBlock(PeriodMaskTimer));
            map.Add(FB.WFB, new FunctionalBlock(WriteToFB));
            map.Add(FB.RFB, new FunctionalBlock(ReadFromFb));
            map.Add(FB.PID_EX, new FunctionalBlock(Pid));
            map.Add(FB.SEL_I, new FunctionalBlock(SelI));
            return map;
        }
        /// <summary>
        /// Задает флаг первого прогона.
        /// </summary>
        /// <param name="value"></param>
        public static void SetFirstRun (bool value) {
            first_run = value;
        }

    #endregion

    #region Методы выполнения функциональных блоков

        /// <summary>
        /// Кладет значение переменной на стэк.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Load(ProgramCode program, params object[] args) {
            if (args.Length != 1)
                throw new ArgumentException(Resources.String1);
            Variable variable = args[0] as Variable;
            program.Stack.PushValue(variable, "V" + variable.Id);
        }
        /// <summary>
        /// Записывает значение из стэка в переменную.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Store(ProgramCode program, params object[] args) {
            if (args.Length != 1)
                throw new ArgumentException(Resources.String1);
            Variable variable = (Variable)args[0];
            variable.ValueSimulator = program.Stack.PopValue();
        }
        /// <summary>
        /// Выполняет операции STACK_LOAD и STACK_LOAD32.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void StackLoad (ProgramCode program, params object[] args) {
            if (args.Length != 1)
                throw new ArgumentException(Resources.String1);
            // Array constants are labelled with their bytes in decimal, separated by spaces; for
            // example { 1, 0, 0, 0 } gives the label "C[1 0 0 0]". Every element must be a byte,
            // or the foreach cast throws.
            if (args[0].GetType().IsArray) {
                int index = 0;
                ICollection values = (ICollection)args[0];
                string[] strings = new string[values.Count];
                foreach (byte item in values)
                    strings[index++] = item.ToString(CultureInfo.InvariantCulture);
                program.Stack.PushValue(args[0], "C[" + String.Join(" ", strings) + "]");
                return;
            }
            program.Stack.PushValue(args[0], "C[" + args[0] + "]");
        }
        /// <summary>
        /// Выполняет операцию AND2.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void And2 (ProgramCode program, params object[] args) {
            byte[] x1 = program.Stack.PopValue() as byte[];
            byte[] x2 = program.Stack.PopValue() as byte[];
            // The result takes the length of the top operand, so the second operand must be at
            // least as long.
            byte[] result = new byte[x1.Length];
            for (int i = 0; i < x1.Length; i++)
                result[i] = (byte)(x1[i] & x2[i]);
            program.Stack.PushValue(result, FB.AND2.ToString());
        }
        /// <summary>
        /// Выполняет операцию NOT.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Not (ProgramCode program, params object[] args) {
            BitArray x1 = new BitArray((byte[])program.Stack.PopValue());
            BitArray data = x1.Not();
            // BitArray.Not inverts the array in place and returns it, so x1 and data are the same
            // object; the byte count is the bit count divided by 8.
            byte[] result = new byte[data.Count / 8];
            data.CopyTo(result, 0);
            program.Stack.PushValue(result, FB.NOT.ToString());
        }
        /// <summary>
        /// Выполняет операцию OR2.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Or2 (ProgramCode program, params object[] args) {
            byte[] x1 = (byte[])program.Stack.PopValue();
            byte[] x2 = (byte[])program.Stack.PopValue();
            byte[] result = new byte[x1.Length];
            for (int i = 0; i < x1.Length; i++)
                result[i] = (byte)(x1[i] | x2[i]);
            program.Stack.PushValue(result, FB.OR2.ToString());
        }
        /// <summary>
        /// Выполняет операцию XOR2.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Xor (ProgramCode program, params object[] args) {
            byte[] x1 = (byte[])program.Stack.PopValue();
            byte[] x2 = (byte[])program.Stack.PopValue();
            byte[] result = new byte[x1.Length];
            for (int i = 0; i < x1.Length; i++)
                result[i] = (byte)(x1[i] ^ x2[i]);
            program.Stack.PushValue(result, FB.XOR2.ToString());
        }
        /// <summary>
        /// Выполняет операцию ADD.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Add (ProgramCode program, object[] args) {
            uint x1 = BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0);
            uint x2 = BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0);
            // Unsigned addition wraps on overflow instead of throwing, as the project is not
            // compiled for checked arithmetic in this code.
            uint result = x1 + x2;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.ADD.ToString());
        }
        /// <summary>
        /// Выполняет операцию ADD_FLOAT.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void AddFloat (ProgramCode program, object[] args) {
            float x1 = BitConverter.ToSingle((byte[])program.Stack.PopValue(), 0);
            float x2 = BitConverter.ToSingle((byte[])program.Stack.PopValue(), 0);
            float result = x1 + x2;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.ADD_FLOAT.ToString());
        }
        /// <summary>
        /// Выполняет операцию SUB.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Sub (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            uint x1 = BitConverter.ToUInt32((byte[])first, 0);
            uint x2 = BitConverter.ToUInt32((byte[])second, 0);
            // The top of the stack is the subtrahend: the value pushed first is reduced by the
            // value pushed last. Unsigned subtraction wraps, so 3 - 5 gives 0xFFFFFFFE.
            uint result = x2 - x1;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.SUB.ToString());
        }
        /// <summary>
        /// Выполняет операцию SUB_FLOAT.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void SubFloat (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            float x1 = BitConverter.ToSingle((byte[])first, 0);
            float x2 = BitConverter.ToSingle((byte[])second, 0);
            float result = x2 - x1;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.SUB_FLOAT.ToString());
        }
        /// <summary>
        /// Выполняет операцию MUL.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Mul (ProgramCode program, object[] args) {
            uint x1 = BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0);
            uint x2 = BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0);
            uint result = x2 * x1;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.MUL.ToString());
        }
        /// <summary>
        /// Выполняет операцию MUL_FLOAT.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void MulFloat (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            float x1 = BitConverter.ToSingle((byte[])first, 0);
            float x2 = BitConverter.ToSingle((byte[])second, 0);
            float result = x2 * x1;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.MUL_FLOAT.ToString());
        }
        /// <summary>
        /// Выполняет операцию DIV.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Div (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            uint x1 = BitConverter.ToUInt32((byte[])first, 0);
            uint x2 = BitConverter.ToUInt32((byte[])second, 0);
            // Division by zero gives zero instead of throwing. The value pushed first is the
            // dividend; for example pushing 7 then 2 gives 3.
            uint result = x1 != 0 ? x2 / x1 : 0;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.DIV.ToString());
        }
        /// <summary>
        /// Выполняет операцию DIV_FLOAT.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void DivFloat (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            float x1 = BitConverter.ToSingle((byte[])first, 0);
            float x2 = BitConverter.ToSingle((byte[])second, 0);
            // A zero divisor gives 0.0 rather than infinity or NaN.
            float result = x1 != 0 ? x2 / x1 : 0;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.DIV_FLOAT.ToString());
        }
        /// <summary>
        /// Выполняет операцию MOD.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Mod (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            uint x1 = BitConverter.ToUInt32((byte[])first, 0);
            // A zero divisor gives zero; for example pushing 7 then 3 gives 1.
            uint result = x1 != 0 ? BitConverter.ToUInt32((byte[])second, 0) % x1 : 0;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.MOD.ToString());
        }
        /// <summary>
        /// Выполняет операцию POW_FLOAT.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void PowFloat (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            float x2 = BitConverter.ToSingle((byte[])second, 0);
            float x1 = BitConverter.ToSingle((byte[])first, 0);
            // The value pushed first is the base and the one on top is the exponent; the double
            // result is narrowed back to float.
            float result = (float)Math.Pow(x2, x1);
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.POW_FLOAT.ToString());
        }

        /// <summary>
        /// Выполняет операцию ABS_FLOAT.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void AbsFloat (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            float x1 = BitConverter.ToSingle((byte[])first, 0);
            float result = Math.Abs(x1);
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.ABS_FLOAT.ToString());
        }
        /// <summary>
        /// Выполняет операцию TO_BIT.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void ToBit (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            uint x1 = BitConverter.ToUInt32((byte[])first, 0);
            // Any non-zero value becomes 1 and zero stays 0; the result is always four bytes in
            // little-endian order.
            program.Stack.PushValue(x1 == 0 ? new byte[4] : new byte[] { 1, 0, 0, 0 }, FB.TO_BIT.ToString());
        }
        /// <summary>
        /// Выполняет операцию GET_FIRST_BIT32.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void FirstBit (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            uint x1 = BitConverter.ToUInt32((byte[])first, 0) & 1;
            program.Stack.PushValue(BitConverter.GetBytes(x1), FB.GET_FIRST_BIT32.ToString());
        }
        /// <summary>
        /// Выполняет операцию TO_FLOAT.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void LongToFloat (ProgramCode program, params object[] args) {
            object first = program.Stack.PopValue();
            // The input is read as unsigned, so 0xFFFFFFFF becomes about 4.29e9 rather than -1.
            float x1 = Convert.ToSingle(BitConverter.ToUInt32((byte[])first, 0));
            program.Stack.PushValue(BitConverter.GetBytes(x1), FB.TO_FLOAT.ToString());
        }
        /// <summary>
        /// Выполняет операцию TO_LONG.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void FloatToLong (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            // The cast truncates toward zero; negative or out-of-range floats give a result that
            // depends on the runtime, since this is an unchecked conversion.
            uint x1 = (uint)BitConverter.ToSingle((byte[])first, 0);
            program.Stack.PushValue(BitConverter.GetBytes(x1), FB.TO_LONG.ToString());
        }
        /// <summary>
        /// Выполняет операцию LSHIFT32.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Lshift (ProgramCode program, params object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            int x1 = BitConverter.ToInt32((byte[])first, 0);
            int x2 = BitConverter.ToInt32((byte[])second, 0);
            // C# masks the shift count to its low five bits, so a count of 33 shifts by 1.
            int result = x2 << x1;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.LSHIFT32.ToString());
        }
        /// <summary>
        /// Выполняет операцию RSHIFT32.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Rshift (ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            int x1 = BitConverter.ToInt32((byte[])first, 0);
            uint x2 = BitConverter.ToUInt32((byte[])second, 0);
            // The shifted value is unsigned, so zeros fill from the left; the count is masked to
            // five bits as in the left shift.
            uint result = x2 >> x1;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.RSHIFT32.ToString());
        }
        /// <summary>
        /// Выполняет операцию SWAP.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Swap (ProgramCode program, params object[] args) {
            StackCell value1 = (StackCell)program.Stack.Pop();
            StackCell value2 = (StackCell)program.Stack.Pop();
            // The former top goes back first, so it ends up under the former second cell, which
            // swaps the two cells together with their labels.
            program.Stack.Push(value1);
            program.Stack.Push(value2);
        }
        /// <summary>
        /// Выполняет операцию DUP.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Dup (ProgramCode program, params object[] args) {
            // The same cell object is pushed again, so both stack entries refer to one cell.
            StackCell value = (StackCell)program.Stack.Peek();
            program.Stack.Push(value);
        }
        /// <summary>
        /// Выполняет операцию EXTRACT32.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Extract (ProgramCode program, object[] args) {
            object index = program.Stack.PopValue();
            object data = program.Stack.PopValue();
            // Only the low byte of the index is used, and the shift operator then masks it to five
            // bits, so index 33 reads bit 1.
            byte x1 = Convert.ToByte(BitConverter.ToUInt32((byte[])index, 0) & 0xFF);
            uint x2 = (BitConverter.ToUInt32((byte[])data, 0) >> x1) & 1;
            program.Stack.PushValue(BitConverter.GetBytes(x2), FB.EXTRACT32.ToString());
        }
        /// <summary>
        /// Выполняет операцию PUTBIT32.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Putbit (ProgramCode program, object[] args) {
            object bit = program.Stack.PopValue();
            object index = program.Stack.PopValue();
            object num = program.Stack.PopValue();
            // The bit index keeps only its low byte and is then masked to five bits by the shift,
            // so index 32 addresses bit 0.
            byte x1 = Convert.ToByte(BitConverter.ToUInt32((byte[])index, 0) & 0xFF);
            int x2 = BitConverter.ToInt32((byte[])bit, 0) & 1;
            int x3 = BitConverter.ToInt32((byte[])num, 0);
            if (x2 != 0)
                x3 |= 1 << x1;
            else
                x3 &= ~(1 << x1);
            program.Stack.PushValue(BitConverter.GetBytes(x3), FB.PUTBIT32.ToString());
        }
        /// <summary>
        /// Выполняет операцию DECODE32.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Decode32 (ProgramCode program, object[] args) {
            object num = program.Stack.PopValue();
            // The index is masked to 0..31; index 31 gives 0x80000000.
            int shiftNumber = BitConverter.ToInt32((byte[])num, 0) & 0x1F;
            program.Stack.PushValue(BitConverter.GetBytes(1 << shiftNumber), FB.DECODE32.ToString());
        }
        /// <summary>
        /// Выполняет операцию ENCODE32.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Code32 (ProgramCode program, object[] args) {
            object num = program.Stack.PopValue();
            uint x1 = BitConverter.ToUInt32((byte[])num, 0);
            // Zero and one both encode to bit index 0.
            if (x1 == 0 || x1 == 1) x1 = 0;
            else {
                // Smears the highest set bit into every lower position, so that after the
                // increment x1 becomes the next power of two above that bit; for example
                // 0x00000014 becomes 0x0000001F and then 0x00000020.
                x1 = x1 | (x1 >> 16); x1 = x1 | (x1 >> 8); x1 = x1 | (x1 >> 4); x1 = x1 | (x1 >> 2); x1 = x1 | (x1 >> 1);
                x1++;
                // When bit 31 is the highest set bit, the increment wraps the all-ones value to
                // zero, so the result is set to 31 directly.
                if (x1 == 0) x1 = 31;
                else {
                    // Builds the index of the single set bit in x1 one binary digit at a time,
                    // from the 16-bit half down to the single bit; for 0x00000020 the digits come
                    // out as 0,0,1,0,1, so y is 5 and the result is 4.
                    uint y = 0;
                    if ((x1 & 0xFFFF0000) != 0) y |= 0x00000001; y <<= 1;
                    if ((x1 & 0xFF00FF00) != 0) y |= 0x00000001; y <<= 1;
                    if ((x1 & 0xF0F0F0F0) != 0) y |= 0x00000001; y <<= 1;
                    if ((x1 & 0xCCCCCCCC) != 0) y |= 0x00000001; y <<= 1;
                    if ((x1 & 0xAAAAAAAA) != 0) y |= 0x00000001;
                    // Subtracting one turns the index of the next power of two into the index of
                    // the highest set bit of the input; zero and one both give zero.
                    x1 = y - 1;
                }
            }
            program.Stack.PushValue(BitConverter.GetBytes(x1), FB.ENCODE32.ToString());
        }
        /// <summary>
        /// Выполняет операцию EQ.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void EQ(ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            uint x1 = BitConverter.ToUInt32((byte[])first, 0);
            uint x2 = BitConverter.ToUInt32((byte[])second, 0);
            // The result is 1 when the two values are equal, else 0, in four-byte little-endian
            // form.
            byte[] result = x2 != x1 ? new byte[4] : new byte[] { 1, 0, 0, 0 };
            program.Stack.PushValue(result, FB.EQ.ToString());
        }
        /// <summary>
        /// Выполняет операцию GT.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void GT(ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            uint x1 = BitConverter.ToUInt32((byte[])first, 0);
            uint x2 = BitConverter.ToUInt32((byte[])second, 0);
            // The result is 1 only when the value pushed first is strictly greater than the one on
            // top; the comparison is unsigned.
            byte[] result = x2 <= x1 ? new byte[4] : new byte[] { 1, 0, 0, 0 };
            program.Stack.PushValue(result, FB.GT.ToString());
        }
        /// <summary>
        /// Выполняет операцию GT_FLOAT.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void GTFloat(ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            float x1 = BitConverter.ToSingle((byte[])first, 0);
            float x2 = BitConverter.ToSingle((byte[])second, 0);
            // The negated comparison makes any NaN operand give 0.
            byte[] result = !(x2 > x1) ? new byte[4] : new byte[] { 1, 0, 0, 0 };
            program.Stack.PushValue(result, FB.GT_FLOAT.ToString());
        }
        /// <summary>
        /// Выполняет операцию SEL.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Sel(ProgramCode program, object[] args) {
            object first = program.Stack.PopValue();
            object second = program.Stack.PopValue();
            object fselector = program.Stack.PopValue();
            // An even selector picks the value pushed first; an odd selector picks the value on
            // top.
            bool flag = (BitConverter.ToUInt32((byte[])fselector, 0) & 1) == 0;
            program.Stack.PushValue(flag ? second : first, FB.SEL.ToString());
        }
        /// <summary>
        /// Выполняет операцию SEL_I.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void SelI (ProgramCode program, object[] args) {
            object inputs = program.Stack.PopValue();
            object index = program.Stack.PopValue();
            int x1 = BitConverter.ToInt32((byte[])inputs, 0);
            int x2 = BitConverter.ToInt32((byte[])index, 0);
            // The index must be below the number of inputs; negative indexes are not rejected here
            // and fail on the list lookup.
            if (x2 >= x1)
                throw new ArgumentException("Ошибка выполнения блока SEL_I.");
            ArrayList arguments = new ArrayList();
            // The inputs are popped from the top down, so index 0 is the input pushed last.
            for (int i = 0; i < x1; i++)
                arguments.Add(program.Stack.PopValue());
            program.Stack.PushValue(arguments[x2], FB.SEL_I.ToString());
        }
        /// <summary>
        /// Выполняет операцию RS.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void RS (ProgramCode program, object[] args) {
            object set = program.Stack.PopValue();
            object reset = program.Stack.PopValue();
            // The first argument is the index of the block instance whose variables hold the state
            // between scan cycles.
            FunctionalBlockInstance current = program.Generator.Instances[(int)args[0]];
            ReadOnlyCollection<Variable> variables = current.GetVariables();
            int x1 = BitConverter.ToInt32((byte[])reset, 0) & 1;
            int _state = Convert.ToInt32(variables[1].ValueSimulator);
            int x2 = BitConverter.ToInt32((byte[])set, 0) & 1;
            // Reset has priority: when the reset input is set the output is 0 whatever the set
            // input or the stored state.
            _state = (x1 ^ 1) & (x2 | _state);
            variables[1].ValueSimulator = _state;
            program.Stack.PushValue(BitConverter.GetBytes(_state), FB.RS.ToString());
        }
        /// <summary>
        /// Выполняет операцию SR.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void SR (ProgramCode program, object[] args) {
            object reset = program.Stack.PopValue();
            object set = program.Stack.PopValue();
            FunctionalBlockInstance current = program.Generator.Instances[(int)args[0]];
            ReadOnlyCollection<Variable> variables = current.GetVariables();
            int x1 = BitConverter.ToInt32((byte[])set, 0) & 1;
            int _state = Convert.ToInt32(variables[1].ValueSimulator);
            int x2 = BitConverter.ToInt32((byte[])reset, 0) & 1;
            // Set has priority: when the set input is set the output is 1 even if reset is also
            // set.
            _state = x1 | ((x2 ^ 1) & _state);
            variables[1].ValueSimulator = _state;
            program.Stack.PushValue(BitConverter.GetBytes(_state), FB.SR.ToString());
        }
        /// <summary>
        /// Выполняет операцию DTRIG.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Dtrig (ProgramCode program, object[] args) {
            object reset = program.Stack.PopValue();
            object clock = program.Stack.PopValue();
            object enable = program.Stack.PopValue();
            object read = program.Stack.PopValue();
            FunctionalBlockInstance current = program.Generator.Instances[(int)args[0]];
            ReadOnlyCollection<Variable> variables = current.GetVariables();
            int _reset = BitConverter.ToInt32((byte[])reset, 0) & 1;
            int _clock = BitConverter.ToInt32((byte[])clock, 0) & 1;
            int _enable = BitConverter.ToInt32((byte[])enable, 0) & 1;
            int _read = BitConverter.ToInt32((byte[])read, 0) & 1;
            int lastClock = Convert.ToInt32(variables[0].ValueSimulator);
            // Reset and read override the clock: reset clears the output, read alone sets it to 1,
            // and neither waits for an edge.
            if (_reset != 0 || _read != 0)
                variables[1].ValueSimulator = _reset != 0 ? 0 : 1;
            else if (_clock != 0 && lastClock == 0)
                variables[1].ValueSimulator = _enable;
            // The clock input is stored for edge detection on the next cycle, in every branch.
            variables[0].ValueSimulator = _clock;
            program.Stack.PushValue(BitConverter.GetBytes((int)variables[1].ValueSimulator), FB.DTRIG.ToString());
        }
        /// <summary>
        /// Выполняет операцию RTRIG.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Rtrig (ProgramCode program, object[] args) {
            object enable = program.Stack.PopValue();
            FunctionalBlockInstance current = program.Generator.Instances[(int)args[0]];
            ReadOnlyCollection<Variable> variables = current.GetVariables();
            int _current = BitConverter.ToInt32((byte[])enable, 0) & 1;
            int prev = Convert.ToInt32(variables[0].ValueSimulator);
            // The output is 1 only on the scan where the input goes from 0 to 1.
            int value = _current != 0 && prev == 0 ? 1 : 0;
            variables[0].ValueSimulator = _current;
            program.Stack.PushValue(BitConverter.GetBytes(value), FB.RTRIG.ToString());
        }
        /// <summary>
        /// Выполняет операцию FTRIG.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Ftrig (ProgramCode program, object[] args) {
            object enable = program.Stack.PopValue();
            FunctionalBlockInstance current = program.Generator.Instances[(int)args[0]];
            ReadOnlyCollection<Variable> variables = current.GetVariables();
            int _current = BitConverter.ToInt32((byte[])enable, 0) & 1;
            int prev = Convert.ToInt32(variables[0].ValueSimulator);
            // The output is 1 only on the scan where the input goes from 1 to 0.
            int value = _current == 0 && prev != 0 ? 1 : 0;
            variables[0].ValueSimulator = _current;
            program.Stack.PushValue(BitConverter.GetBytes(value), FB.FTRIG.ToString());
        }
        /// <summary>
        /// Выполняет операцию CTU.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Ctu (ProgramCode program, object[] args) {
            object incr = program.Stack.PopValue();
            FunctionalBlockInstance current = program.Generator.Instances[(int)args[0]];
            ReadOnlyCollection<Variable> variables = current.GetVariables();
            int _current = BitConverter.ToInt32((byte[])incr, 0) & 1;
            int result = 0;
            ushort threshold = (ushort)Convert.ToUInt32(variables[0].ValueSimulator);
            byte lastIncr = Convert.ToByte(variables[1].ValueSimulator);
            ushort _state = Convert.ToUInt16(variables[2].ValueSimulator);
            // The count only grows on a rising edge of the input, never while the input is held.
            if (_current != 0 && lastIncr == 0)
                _state++;
            // Reaching the threshold resets the count to zero and gives a one-cycle output pulse;
            // a threshold of zero makes the output 1 on every cycle.
            if (_state >= threshold) {
                _state = 0;
                result = 1;
            }
            variables[1].ValueSimulator = _current == 0 ? 0 : 1;
            variables[2].ValueSimulator = _state;
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.CTU.ToString());
        }
        /// <summary>
        /// Выполняет операцию CTUD.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Ctud (ProgramCode program, object[] args) {
            object ldn = program.Stack.PopValue();
            object decrement = program.Stack.PopValue();
            object increment = program.Stack.PopValue();
            FunctionalBlockInstance current = program.Generator.Instances[(int)args[0]];
            ReadOnlyCollection<Variable> variables = current.GetVariables();
            int _ldn = BitConverter.ToInt32((byte[])ldn, 0) & 1;
            int _decrement = BitConverter.ToInt32((byte[])decrement, 0) & 1;
            int _increment = BitConverter.ToInt32((byte[])increment, 0) & 1;
            byte lastIncr = Convert.ToByte(variables[0].ValueSimulator);
            byte lastDecr = Convert.ToByte(variables[1].ValueSimulator);
            ushort count = Convert.ToUInt16(variables[2].ValueSimulator);
            ushort limit = (ushort)Convert.ToUInt32(variables[3].ValueSimulator);
            // Loading has priority over counting, and the up edge has priority over the down edge
            // in the same cycle.
            if (_ldn != 0) {
                count = limit;
            } else if (_increment != 0 && lastIncr == 0) {
                // The count is a 16-bit unsigned value, so it wraps: 0 minus 1 gives 65535 and
                // 65535 plus 1 gives 0.
                count++;
            } else if (_decrement != 0 && lastDecr == 0) {
                count--;
            }
            variables[0].ValueSimulator = _increment;
            variables[1].ValueSimulator = _decrement;
            variables[2].ValueSimulator = count;
            program.Stack.PushValue(BitConverter.GetBytes(Convert.ToInt32(count)), FB.CTUD.ToString());
        }
        /// <summary>
        /// Выполняет операцию TP.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void TP (ProgramCode program, object[] args) {
            object request = program.Stack.PopValue();
            CallbackValue<uint> pv = (CallbackValue<uint>)args[2];
            // The elapsed-time output is cleared first, so it reads 0 unless a branch below sets
            // it.
            pv.Argument = 0;
            FunctionalBlockInstance current = program.Generator.Instances[(int)args[0]];
            ReadOnlyCollection<Variable> variables = current.GetVariables();
            int x1 = BitConverter.ToInt32((byte[])request, 0) & 1;
            int _current = Convert.ToInt32(variables[1].ValueSimulator);
            byte last = Convert.ToByte(variables[3].ValueSimulator);
            uint start = Convert.ToUInt32(variables[2].ValueSimulator);
            uint _pt = Convert.ToUInt32(variables[0].ValueSimulator);
            if (_current != 0) {
                // The second argument is the current time; unsigned subtraction keeps the interval
                // right when the time counter wraps.
                uint x2 = (uint)args[1] - start;
                if (x2 >= _pt) {
                    _current = 0;
                    // The input level at the end of the pulse is kept, so a held input cannot
                    // restart the pulse until it has dropped to 0.
                    last = x1 == 0 ? (byte)0 : (byte)1;
                }
                pv.Argument = Math.Min(x2, _pt);
            } else {
                if (x1 == 0 && _current == 0)
                    last = 0;
                else if (x1 != 0 && _current == 0 && last == 0) {
                    start = (uint)args[1];
                    _current = 1;
                    Action<uint> callback1 = args[3] as Action<uint>;
                    if (callback1 != null)
                        callback1(_pt);
                }
            }
            // While the finished pulse is still held by the input, the elapsed-time output shows
            // the full preset.
            if (last != 0)
                pv.Argument = _pt;
            variables[3].ValueSimulator = last;
            variables[1].ValueSimulator = _current;
            variables[2].ValueSimulator = start;
            program.Stack.PushValue(BitConverter.GetBytes(_current), FB.TP.ToString());
        }
        /// <summary>
        /// Выполняет операцию BLINK.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Blink (ProgramCode program, object[] args) {
            object enable = program.Stack.PopValue();
            CallbackValue<uint> pv1 = (CallbackValue<uint>)args[2];
            CallbackValue<uint> pv2 = (CallbackValue<uint>)args[3];
            FunctionalBlockInstance current = program.Generator.Instances[(int)args[0]];
            ReadOnlyCollection<Variable> variables = current.GetVariables();
            int x1 = BitConverter.ToInt32((byte[])enable, 0) & 1;
            uint _pt1 = Convert.ToUInt32(variables[0].ValueSimulator);
            uint _pt2 = Convert.ToUInt32(variables[1].ValueSimulator);
            byte last = Convert.ToByte(variables[3].ValueSimulator);
            // Bit 0x10 of the stored flags marks that blinking has started; until then the phase
            // start follows the current time.
            if ((last & 0x10) == 0)
                variables[2].ValueSimulator = (uint)args[1];
            if (x1 != 0) {
                pv1.Argument = _pt1;
                pv2.Argument = _pt2;
                uint sInit = Convert.ToUInt32(variables[2].ValueSimulator);
                if ((last & 0x10) == 0) {
                    // The first enabled cycle starts with the first phase, bits 0x11.
                    last = 0x11;
                    Action<uint> callback1 = args[4] as Action<uint>;
                    if (callback1 != null)
                        callback1(_pt1);
                }
                uint x2 = ((uint)args[1] - sInit);
                if ((last & 1) != 0) {
                    if (x2 >= _pt1) {
                        // If more than four periods have passed, the phase start jumps to the
                        // current time instead of catching up step by step.
                        if (x2 > _pt1 * 4)
                            variables[2].ValueSimulator = (uint)args[1];
                        else
                            variables[2].ValueSimulator = sInit + _pt1;
                        last = 0x10;
                        // The overshoot past the end of the first phase is carried into the second
                        // phase's elapsed time.
                        pv2.Argument = x2 - _pt1;
                        Action<uint> callback2 = args[4] as Action<uint>;
                        if (callback2 != null)
                            callback2(_pt2 - pv2.Argument);
                    }
                    pv1.Argument = Math.Min(x2, _pt1);
                } else {
                    if (x2 >= _pt2) {
                        if (x2 > _pt2 * 4)
                            variables[2].ValueSimulator = (uint)args[1];
                        else
                            variables[2].ValueSimulator = sInit + _pt2;
                        last = 0x11;
                        pv1.Argument = x2 - _pt2;
                        Action<uint> callback1 = args[4] as Action<uint>;
                        if (callback1 != null)
                            callback1(_pt1 - pv1.Argument);
                    }
                    pv2.Argument = Math.Min(x2, _pt2);
                }
            } else {
                pv1.Argument = 0;
                pv2.Argument = 0;
                last = 1;
            }
            variables[3].ValueSimulator = last;
            // The output is the inverse of bit 0 of the flags, so it is 0 in the first phase and 1
            // in the second; when disabled the flags are 1 and the output is 0.
            program.Stack.PushValue(BitConverter.GetBytes(~last & 1), FB.BLINK.ToString());
        }
        /// <summary>
        /// Выполняет операцию TOF.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Tof (ProgramCode program, object[] args) {
            object enable = program.Stack.PopValue();
            CallbackValue<uint> pv = (CallbackValue<uint>)args[2];
            pv.Argument = 0;
            FunctionalBlockInstance current = program.Generator.Instances[(int)args[0]];
            ReadOnlyCollection<Variable> variables = current.GetVariables();
            int x1 = BitConverter.ToInt32((byte[])enable, 0) & 1;
            int output = 1;
            byte last = Convert.ToByte(variables[1].ValueSimulator);
            uint _pt = Convert.ToUInt32(variables[0].ValueSimulator);
            // On the first run the start is set one preset back, so a low input at start-up
            // already counts as timed out.
            if (first_run)
                variables[2].ValueSimulator = (uint)args[1] - _pt;
            // A falling edge of the input restarts the off-delay from the current time.
            if (x1 == 0 && last != 0) {
                variables[2].ValueSimulator = (uint)args[1];
                Action<uint> callback1 = args[3] as Action<uint>;
                if (callback1 != null)
                    callback1(_pt);
            }
            if (x1 == 0) {
                uint interval = (uint)args[1] - Convert.ToUInt32(variables[2].ValueSimulator);
                if (interval >= _pt) {
                    // Once timed out, the start is pushed far into the past, so later cycles keep
                    // the output at 0 until the input rises again.
                    variables[2].ValueSimulator = (uint)args[1] - TimerWorked;
                    output = 0;
                }
                pv.Argument = output == 1 ? interval : _pt;
            }
            variables[1].ValueSimulator = x1;
            program.Stack.PushValue(BitConverter.GetBytes(output), FB.TOF.ToString());
        }
        /// <summary>
        /// Выполняет операцию TON.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void Ton (ProgramCode program, object[] args) {
            object enable = program.Stack.PopValue();
            CallbackValue<uint> pv = (CallbackValue<uint>)args[2];
            pv.Argument = 0;
            FunctionalBlockInstance current = program.Generator.Instances[(int)args[0]];
            ReadOnlyCollection<Variable> variables = current.GetVariables();
            int x1 = BitConverter.ToInt32((byte[])enable, 0) & 1;
            int output = 0;
            byte last = Convert.ToByte(variables[1].ValueSimulator);
            uint _pt = Convert.ToUInt32(variables[0].ValueSimulator);
            // A rising edge of the input stores the start time and reports the preset to the
            // callback.
            if (x1 != 0 && last == 0) {
                variables[2].ValueSimulator = (uint)args[1];
                Action<uint> callback1 = args[3] as Action<uint>;
                if (callback1 != null)
                    callback1(_pt);
            }
            if (x1 != 0) {
                uint interval = (uint)args[1] - Convert.ToUInt32(variables[2].ValueSimulator);
                if (interval >= _pt) {
                    // After the delay the start is pushed far into the past, so the output stays
                    // at 1 while the input is held.
                    variables[2].ValueSimulator = (uint)args[1] - TimerWorked;
                    output = 1;
                }
                pv.Argument = output == 0 ? interval : _pt;
            }
            variables[1].ValueSimulator = x1;
            program.Stack.PushValue(BitConverter.GetBytes(output), FB.TON.ToString());
        }
        /// <summary>
        /// Выполняет операцию WFB.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void WriteToFB (ProgramCode program, object[] args) {
            object val = program.Stack.PopValue();
            FunctionalBlockInstance inst = (FunctionalBlockInstance)args[0];
            ReadOnlyCollection<Variable> variables = inst.GetVariables();
            Variable var = variables[(int)args[1]];
            // The variable is marked as set from outside before the value is written.
            var.IsSettingOutside = true;
            VariableType type = var.Template.ValueType;
            // The raw four bytes are read as a float or as an unsigned integer, depending on the
            // variable's declared type.
            if (type == VariableType.FLOAT)
                var.ValueSimulator = BitConverter.ToSingle((byte[])val, 0);
            else
                var.ValueSimulator = BitConverter.ToUInt32((byte[])val, 0);
        }
        /// <summary>
        /// Выполняет операцию RFB.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void ReadFromFb (ProgramCode program, object[] args) {
            FunctionalBlockInstance inst = (FunctionalBlockInstance)args[0];
            ReadOnlyCollection<Variable> variables = inst.GetVariables();
            Variable var = variables[(int)args[1]];
            byte[] val;
            VariableType type = var.Template.ValueType;
            if (type == VariableType.FLOAT)
                val = BitConverter.GetBytes(Convert.ToSingle(var.ValueSimulator));
            else
                val = BitConverter.GetBytes(Convert.ToUInt32(var.ValueSimulator));
            program.Stack.PushValue(val, FB.RFB.ToString());
        }
        /// <summary>
        /// Выполняет операцию PERIODSK32.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        public static void PeriodMaskTimer (ProgramCode program, object[] args) {
            // All three inputs are masked to their low 26 bits before they are compared.
            uint x1 = BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0) & 0x3FFFFFF;
            uint mw = BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0) & 0x3FFFFFF;
            uint mr = BitConverter.ToUInt32((byte[])program.Stack.PopValue(), 0) & 0x3FFFFFF;
            int result;
            // When the reset time is after the set time, the output is 1 only inside the
            // set..reset window; otherwise the window wraps around and the output is 0 only inside
            // reset..set. For example set 10, reset 20: time 15 gives 1 and time 25 gives 0.
            if (mr > mw) {
                result = 0;
                if (x1 >= mw) result = 1;
                if (x1 >= mr) result = 0;
            } else {
                result = 1;
                if (x1 >= mr) result = 0;
                if (x1 >= mw) result = 1;
            }
            program.Stack.PushValue(BitConverter.GetBytes(result), FB.PERIODSK32.ToString());
        }
        /// <summary>
        /// Выполняет операцию PID.
        /// </summary>
        /// <param name="program">Объект, в котором хранится генератор.</param>
        /// <param name="args">Значения, необходимые для выполнения данного блока.</param>
        unsafe private static void Pid (ProgramCode program, object[] args) {
            StackBuild stack = program.Stack;
            object objSp = stack.PopValue();
            object objPv = stack.PopValue();
            object objEnablePid = stack.PopValue();
            bool forward = (bool)args[1];
            float result = 0.0f;
            // When the flag is false no state is read or changed and the block pushes 0.0.
            if (forward) {
                FunctionalBlockInstance inst = program.Generator.Instances[(int)args[0]];
                ReadOnlyCollection<Variable> variables = inst.GetVariables();
                // Each slot holds the address of a local copy of a stored state value, so the
                // native routine can change them in place; the copies are written back to the
                // variables afterwards.
                void** ptrs = stackalloc void*[variables.Count];
                byte productionMode = Convert.ToByte(variables[0].ValueSimulator);
                ptrs[0] = &productionMode;
                byte regulationMode = Convert.ToByte(variables[1].ValueSimulator);
                ptrs[1] = &regulationMode;
                byte error = Convert.ToByte(variables[2].ValueSimulator);
                ptrs[2] = &error;
                float PV = Convert.ToSingle(variables[3].ValueSimulator);
                ptrs[3] = &PV;
                float prevPV = Convert.ToSingle(variables[4].ValueSimulator);
                ptrs[4] = &prevPV;
                float prevPV2 = Convert.ToSingle(variables[5].ValueSimulator);
                ptrs[5] = &prevPV2;
                float prevPV3 = Convert.ToSingle(variables[6].ValueSimulator);
                ptrs[6] = &prevPV3;
                float overshootMax = Convert.ToSingle(variables[7].ValueSimulator);
                ptrs[7] = &overshootMax;
                float prevDiff1 = Convert.ToSingle(variables[8].ValueSimulator);
                ptrs[8] = &prevDiff1;
                float prevDiff2 = Convert.ToSingle(variables[9].ValueSimulator);
                ptrs[9] = &prevDiff2;
                float prevDiff3 = Convert.ToSingle(variables[10].ValueSimulator);
                ptrs[10] = &prevDiff3;
                float initialOS = Convert.ToSingle(variables[11].ValueSimulator);
                ptrs[11] = &initialOS;
                float initialUS = Convert.ToSingle(variables[12].ValueSimulator);
                ptrs[12] = &initialUS;
                byte[] fbData = (byte[])args[2];
                int FBSize = fbData.Length;
                byte* FBPtr = stackalloc byte[FBSize];
                // The block's data is copied into stack memory for the native call and copied back
                // afterwards, so changes made by the routine stay in the caller's array.
                System.Runtime.InteropServices.Marshal.Copy(fbData, 0, (IntPtr)FBPtr, FBSize);
                result = Native.SimulatePid(FBPtr, ptrs, BitConverter.ToSingle((byte[])objPv, 0),
                                                         BitConverter.ToSingle((byte[])objSp, 0),
                                                         ((byte[])objEnablePid)[0],
                                                         Convert.ToByte(!first_run),
                                                         (uint)args[3]);
                System.Runtime.InteropServices.Marshal.Copy((IntPtr)FBPtr, fbData, 0, FBSize);
                variables[0].ValueSimulator = productionMode;
                variables[1].ValueSimulator = regulationMode;
                variables[2].ValueSimulator = error;
                variables[3].ValueSimulator = PV;
                variables[4].ValueSimulator = prevPV;
                variables[5].ValueSimulator = prevPV2;
                variables[6].ValueSimulator = prevPV3;
                variables[7].ValueSimulator = overshootMax;
                variables[8].ValueSimulator = prevDiff1;
                variables[9].ValueSimulator = prevDiff2;
                variables[10].ValueSimulator = prevDiff3;
                variables[11].ValueSimulator = initialOS;
                variables[12].ValueSimulator = initialUS;
            }
            stack.PushValue(BitConverter.GetBytes(result), FB.PID_EX.ToString());
        }

    #endregion
    }
}
