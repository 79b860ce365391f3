namespace LpDnpTestTypes
{
    /// <summary>A calculator.</summary>
    public class Calculator
    {
        /// <summary>Adds two numbers.</summary>
        public int Add(int a, int b) { return a + b; }
    }
}
