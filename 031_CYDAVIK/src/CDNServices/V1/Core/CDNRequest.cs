 /*
  * Holds one CDN request: manifest path, key, cache priority and optional variables. Equals
  * compares these values, so two separately built requests for the same bundle match.
  */
 using System;
using System.Collections.Generic;
 using System.Linq;
using CYDAVIK.CDNServices.V1.Interfaces;

 namespace CYDAVIK.CDNServices.V1.Core
 {
     public class CDNRequest : ICDNRequest, IEquatable<ICDNRequest>
     {
             public string Path { get; set; }
             public string Key { get; set; }
             public int CachePriority { get; set; }
 
             public IDictionary<string, string> Variables { get; set; }
 
             public CDNRequest(string path, string key)
             {
                 Path = path;
                 Key = key;
             }
 
             public CDNRequest(string path, string key, IDictionary<string, string> variables) : this(path, key)
             {
                 Variables = variables;
             }
 
             public bool Equals(ICDNRequest other)
             {
                 if (Path != other.Path) return false;
                 if (Key != other.Key) return false;
                 if (CachePriority != other.CachePriority) return false;
                 // Variables count only when both sides have them, and only as a subset test. For
                 // example, {a:1} against {a:1, b:2} intersects to one pair, equal to this side's
                 // count, so it passes; the reverse order fails.
                 if (Variables != null && other.Variables != null && Variables.Intersect(other.Variables).Count() != Variables.Count()) return false;
 
                 return true;
             }
             
     }
 }
