/*
 * Contract for consuming string messages, optionally paired with an integer.
 */
namespace Util
{
    interface MessageProcessor
    {
        void Process(string msg);
        /// <summary>
        /// Same as above, plus an integer argument.
        /// </summary>
        void Process(int pc, string msg);
    }
}
