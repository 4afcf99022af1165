// Managed sample class library for tests/run.sh.
using System;

namespace Sample
{
    public class Greeter
    {
        public string Greet(string[] args)
        {
            // For args {"a","b"} this returns the fixed prefix, then "a, b (2)".
            return "你好 " + string.Join(", ", args) + " (" + args.Length + ")";
        }

        public string Fail(string[] args)
        {
            // Always throws, ignores args, and never returns a string.
            throw new InvalidOperationException("fail");
        }
    }
}
