/*
 * Holds a numeric message ID and a list of string arguments; in this code it collects error text.
 * The copy constructor and setMessage copy the source list string by string, so each object owns
 * its own list. AddArguments creates the list on demand and skips null or empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CVSPUtilsNamespace
{
    public class CMessageInfo
    {
        public int MessageID;
        public List<string> arguments;

        public CMessageInfo()
        {
            this.MessageID = 0;
            this.arguments = new List<string>();
        }
        /// <summary>
        /// Builds a new list of the same strings, so later adds to either object don't show up in
        /// the other; if the source list is null, this.arguments is left null, and AddArguments
        /// will create it later.
        /// </summary>
        public CMessageInfo(ref CMessageInfo Msg)
        {
            this.MessageID = Msg.MessageID;

            if (Msg.arguments != null)
            {
                this.arguments = new List<string>(Msg.arguments.Count);
                foreach (string arg in Msg.arguments)
                {
                    this.arguments.Add(arg);
                }
            }
        }
        /// <summary>
        /// Unlike the copy constructor, a null source list leaves the current list in place rather
        /// than nulling it.
        /// </summary>
        public void setMessage(CMessageInfo Msg)
        {
            this.MessageID = Msg.MessageID;

            if (Msg.arguments != null)
            {
                this.arguments = new List<string>(Msg.arguments.Count);
                foreach (string arg in Msg.arguments)
                {
                    this.arguments.Add(arg);
                }
            }
        }
        public void AddArguments(string arg)
        {
            // Needed because the copy constructor can leave the list null.
            if (this.arguments == null)
                this.arguments = new List<string>();
            if (!string.IsNullOrEmpty(arg))
                this.arguments.Add(arg);
        }
    };
}
