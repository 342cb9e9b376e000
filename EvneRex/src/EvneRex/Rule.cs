/*
 * Holds a schedule rule. Each new Rule gets a fresh GUID as its Id, and Index starts at -1.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvneRex.Views;

namespace EvneRex
{
    public class Rule
    {
        public Rule(int _type, List<string> _slots, ManagementType managementType)
        {
            Id = Guid.NewGuid().ToString();
            Type = _type;
            Days = _slots;
            Index = -1;
            ManagementType = managementType;
        }

        public string Id { get; set; }

        public int Type { get; set; }

        public List<string> Days { get; set; }

        public int Index { get; set; }

        public ManagementType ManagementType { get; set; }

    }
}
