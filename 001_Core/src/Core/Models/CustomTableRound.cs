/*
 * One round of a custom table: a titled rest and breath-hold pair.
 */
using System;

namespace STAmina.Core.Models
{
    public class CustomTableRound
    {
        public string Title { get; set; }
        public TimeSpan Rest { get; set; }
        public TimeSpan Breatholding { get; set; }
    }
}
