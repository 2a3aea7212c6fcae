/*
 * Bundles a Lexer with a return flag and state integers.
 */
namespace LitJson
{

    internal class FsmContext
    {
        public bool Return;
        public int NextState;
        public Lexer L;
        public int StateStack;
    }
}
