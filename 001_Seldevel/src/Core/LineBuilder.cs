/*
 * Builds text as lines of items. Write appends an item and puts a separator constant before every
 * item after the first on a line. EndLine adds the platform newline only when the current line
 * holds an item. The two counters drive that choice: they can be read from outside but are set
 * only by this class. WriteTo copies the finished text to a stream as UTF-8.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Progress;


namespace Core
{
    public class LineBuilder
    {
        private StringBuilder buffer = new StringBuilder();
        public StringBuilder GetBuffer()
        {
            return buffer;
        }
        private void SetBuffer(StringBuilder value)
        {
            buffer = value;
        }


        private int lineCount;
        public int GetLineCount()
        {
            return lineCount;
        }
        private void SetLineCount(int value)
        {
            lineCount = value;
        }

        private int itemsOnLine;
        public int GetItemsOnLine()
        {
            return itemsOnLine;
        }
        private void SetItemsOnLine(int value)
        {
            itemsOnLine = value;
        }

        public LineBuilder()
        {
            
        }

        /// <summary>
        /// Ending an empty line adds nothing, so repeated calls never create blank lines; a
        /// non-null nextItem then starts the new line. For example, Write("a"), Write("b"),
        /// EndLine("c") gives a, separator, b, newline, c.
        /// </summary>
        public void EndLine(string nextItem = null)
        {
            if (GetItemsOnLine() > 0)
            {
                GetBuffer().Append(System.Environment.NewLine);
                SetLineCount(GetLineCount() + 1);
                SetItemsOnLine(0);
            }
            
            if(nextItem != null)
            {
                Write(nextItem);
            }
        }

        public void Write(string message)
        {
            if(GetItemsOnLine() > 0)
            {
                GetBuffer().Append(HubSettings.HubConstants.i());
            }
            GetBuffer().Append(message);
            SetItemsOnLine(GetItemsOnLine() + 1);
        }

        public override string ToString()
        {
            return GetBuffer().ToString();
        }

        /// <summary>
        /// Writes the buffered text into
        /// the specified stream.
        /// </summary>
        /// <param name="outs">The specified output Stream.</param>
        public void WriteTo(Stream outs)
        {
            // Disposing the StreamWriter flushes it and also closes outs, so the caller's stream
            // cannot be used after this returns.
            using (StreamWriter writer = new StreamWriter(outs, Encoding.UTF8))
            {
                writer.Write(GetBuffer());
            }
        }

    }
}
