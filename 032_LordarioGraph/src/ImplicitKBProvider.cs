/*
 * Declares a contract to look up, add and remove string expressions that are grouped under a
 * string-set signature.
 */
using System;
using System.Collections.Generic;

namespace Lordario.Graph {
    public interface ImplicitKBProvider {
        IEnumerable<String> GetImplicitKB(HashSet<String> signature);
        void AddImplicitKB(HashSet<String> signature, String expression);
        void RemoveImplicitKB(HashSet<String> signature, String expression);
    }
}
