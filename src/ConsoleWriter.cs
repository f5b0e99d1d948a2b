/*
 * Duplicates text to two writers. Each overridden Write or WriteLine sends the text first to the
 * wrapped stream and then to the given console writer, and AutoFlush pushes every write to the
 * stream at once. Closing it points Console output back at the console writer.
 */
using System;
using System.IO;

namespace SuperBernieWorld
{
	public class ConsoleWriter : StreamWriter
	{
        TextWriter console;

        public ConsoleWriter(Stream stream, TextWriter console) : base(stream)
        {
            AutoFlush = true;
            this.console = console;
        }

        public override void Write(string value)
        {
            base.Write(value);
            console.Write(value);
        }

        /// <summary>
        /// StreamWriter.WriteLine writes to the stream without going through Write.
        /// </summary>
        public override void WriteLine(string value)
        {
            base.WriteLine(value);
            console.WriteLine(value);
        }

        public override void Write(char value)
        {
            base.Write(value);
            console.Write(value);
        }

        public override void Write(char[] buffer)
        {
            base.Write(buffer);
            console.Write(buffer);
        }

        public override void Write(char[] buffer, int index, int count)
        {
            base.Write(buffer, index, count);
            console.Write(buffer, index, count);
        }

        /// <summary>
        /// SetOut runs after the stream is closed, so later Console writes reach only the console
        /// writer.
        /// </summary>
        public override void Close()
        {
            base.Close();
            Console.SetOut(console);
        }
    }
}
