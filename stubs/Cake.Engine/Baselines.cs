// Stand-in for the baselines of the CAKE engine (assemblies Cake.Engine and
// Cake.DomainReuser.BLL): a baseline keeps a copy of the terms as they stood, and the changes
// since then are computed against it. Only the members the web service calls; written from the
// callers.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Cake.Engine
{
    /// <summary>A term as it stood: code, name, scope note, status and language.</summary>
    public class CMElementSnapshot
    {
        public int InternalCode { get; set; }

        public string Name { get; set; }

        public string ScopeNote { get; set; }

        public TermStatus Status { get; set; }

        public int LanguageJC { get; set; }

        public static CMElementSnapshot Of(Term term)
        {
            return new CMElementSnapshot { InternalCode = term.InternalCode, Name = term.Name, ScopeNote = term.ScopeNote, Status = term.Status, LanguageJC = term.Language?.JC ?? 0 };
        }

        public override bool Equals(object obj)
        {
            return obj is CMElementSnapshot other && other.InternalCode == InternalCode && other.Name == Name && other.ScopeNote == ScopeNote && other.Status == Status && other.LanguageJC == LanguageJC;
        }

        public override int GetHashCode()
        {
            return InternalCode;
        }
    }

    /// <summary>The terms added, removed and changed (as they stand now) since a baseline.</summary>
    public class ChangesOnCMElements
    {
        public List<CMElementSnapshot> Added { get; set; }

        public List<CMElementSnapshot> Removed { get; set; }

        public List<CMElementSnapshot> Modified { get; set; }
    }
}

namespace Cake.DomainReuser.BLL
{
    public class Ontology_Baseline : Cake.Engine.CMElement
    {
        public string BaselineName { get; set; }

        public DateTime CreationDate { get; set; }

        public string Comments { get; set; }

        public string CreatedBy { get; set; }

        public bool IsMajor { get; set; }

        [JsonIgnore]
        public List<Cake.Engine.CMElementSnapshot> Elements { get; set; } = new List<Cake.Engine.CMElementSnapshot>();
    }
}
