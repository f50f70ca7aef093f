// Stand-in for the Java-style runtime classes that the code calls: java.lang.System's out and
// err with setOut and setErr, java.io.PrintStream and java.io.FileOutputStream.
using System.IO;

namespace java.io
{
    public class FileOutputStream
    {
        internal Stream stream;

        public FileOutputStream(string name, bool append)
        {
            stream = new FileStream(name, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
        }
    }

    public class PrintStream
    {
        private TextWriter writer;

        internal PrintStream(TextWriter writer)
        {
            this.writer = writer;
        }

        public PrintStream(FileOutputStream stream) : this(new StreamWriter(stream.stream)) { }

        public void println(string line)
        {
            writer.WriteLine(line);
            // Flushes after every line, unlike Java's PrintStream built on a stream without
            // autoflush, which may keep output buffered.
            writer.Flush();
        }
    }
}

namespace java.lang
{
    public class System
    {
        public static io.PrintStream @out = new io.PrintStream(global::System.Console.Out);
        public static io.PrintStream err = new io.PrintStream(global::System.Console.Error);

        public static void setOut(io.PrintStream stream)
        {
            @out = stream;
        }

        public static void setErr(io.PrintStream stream)
        {
            err = stream;
        }
    }
}
