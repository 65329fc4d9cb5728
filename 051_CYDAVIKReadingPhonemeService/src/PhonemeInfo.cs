/*
 * Maps phoneme names to integer animation indices that select mouth shapes. GetPhonemeTypeFromText
 * turns text into a PhonemeType through a lowercase name lookup. That lookup is built lazily from
 * the keys of _phonemeInfo. GetAnimationBlendValue turns a PhonemeType into its index from the
 * same table. Both fall back to PhonemeType.None, and so to index 0, with a logged warning when
 * nothing matches, so an unknown phoneme yields a default rather than an error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Reading.PhonemeService
{
    /// <summary>
    /// List of phonemes in the English language and their offscreen render texture animation index.
    /// </summary>
    public enum PhonemeType
    {
        /// <summary>
        /// The enum's underlying integers (None 0, Silent 1, a 2 and so on) are not the animation
        /// indices; those come only from _phonemeInfo.
        /// </summary>
        None,
        Silent, a, air, ar, aw, ay,
        b, bl, br, ch, cl, cr, ct,
        d, dis, dr, 
        e, ear, ed, ee, er, es, est,
        f, fl, fr, ft, ful,
        g, gl, gr,
        h,
        i, ie, ing, ire,
        j, k, kw,
        l, ld, less, lf, lk, ln, lp, lt,
        m, mp,
        n, nd, ng, nk, nt,
        /// <summary>
        /// Declared as oo before or, while the table gives or 56 and oo 57, which shows that enum
        /// order does not set the index.
        /// </summary>
        o, oh, oi, oo, or, ow,
        p, pl, pr, pre, pt,
        r, re,
        s, scr, sh, shr, sk, sl, sm, sn, sp, spl, spr, squ, st, str, sw,
        t, th, thh, thr, tr,
        u, ue, un,
        v,
        w, 
        y, yue,
        z,
        NA, // no phoneme given (an empty phoneme text); has no table entry, like Other
        Other, // no particular phoneme: a blurt animation with it shows the blurt's own phoneme
    }
    
    /// <summary>
    /// All members are static, and the only state that changes is the lookup dictionary, which is
    /// filled on first use.
    /// </summary>
    public static class PhonemeSettings
    {
        /// <summary>
        /// Returns the table index; a type without an entry, such as NA or Other, logs a warning
        /// and gets None's index 0, which is also the value for a.
        /// </summary>
        public static int GetAnimationBlendValue(PhonemeType phonemeType)
        {
            if (_phonemeInfo.ContainsKey(phonemeType))
            {
                return _phonemeInfo[phonemeType];
            }
            Debug.LogWarning("Phoneme <color=lime>" + phonemeType + "</color> did not have data. Returning default.");
            // None has a table entry, so this fallback lookup cannot itself miss.
            return _phonemeInfo[PhonemeType.None];
        }
        
        /// <summary>
        /// Gets the phoneme type that matches the given text.
        /// </summary>
        public static PhonemeType GetPhonemeTypeFromText(string phonemeAsString)
        {
            //cache this dictionary if it doesn't exist
            if (_cachedLookupKeys.Count < 1)
            {
                // Built on the first call, while the lookup is still empty; it holds every table
                // key, including none and silent, but not na or other.
                CreateCachedDictionary();
            }
            //make key lowercase to match text lookup.
            phonemeAsString = phonemeAsString.ToLower();
            // Lowering the input lets "SH" and "sh" both find PhonemeType.sh; a null argument
            // throws at ToLower before this lookup is reached.
            if (_cachedLookupKeys.ContainsKey(phonemeAsString))
            {
                //if it has the phoneme, return it
                return _cachedLookupKeys[phonemeAsString];
            }
            //but if not... do warning
            Debug.LogWarning($"Text <color=lime>{phonemeAsString}</color> did not have an associated phoneme type. Returning default.");
            // Text that names no table entry, including "na" and "other", ends here as None, whose
            // animation index is 0.
            return PhonemeType.None;
        }

        // Various values that are mapped to "mouth shapes", a.k.a. phonemes 
        private static Dictionary<PhonemeType, int> _phonemeInfo = new()
        {
            { PhonemeType.None, 0 },
            { PhonemeType.Silent, 94 },
            { PhonemeType.a, 0 },
            { PhonemeType.air, 1 },
            { PhonemeType.ar, 2 },
            { PhonemeType.aw, 3 },
            { PhonemeType.ay, 4 },
            { PhonemeType.b, 5 },
            { PhonemeType.bl, 6 },
            { PhonemeType.br, 7 },
            { PhonemeType.ch, 8 },
            { PhonemeType.cl, 9 },
            { PhonemeType.cr, 10 },
            { PhonemeType.ct, 11 },
            { PhonemeType.d, 12 },
            { PhonemeType.dis, 13 },
            { PhonemeType.dr, 14 },
            { PhonemeType.e, 15 },
            { PhonemeType.ear, 16 },
            { PhonemeType.ed, 17 },
            { PhonemeType.ee, 18 },
            { PhonemeType.er, 19 },
            { PhonemeType.es, 20 },
            { PhonemeType.est, 21 },
            { PhonemeType.f, 22 },
            { PhonemeType.fl, 23 },
            { PhonemeType.fr, 24 },
            { PhonemeType.ft, 25 },
            { PhonemeType.ful, 26 },
            { PhonemeType.g, 27 },
            { PhonemeType.gl, 28 },
            { PhonemeType.gr, 29 },
            { PhonemeType.h, 30 },
            { PhonemeType.i, 31 },
            { PhonemeType.ie, 32 },
            { PhonemeType.ing, 33 },
            { PhonemeType.ire, 34 },
            { PhonemeType.j, 35 },
            { PhonemeType.k, 36 },
            { PhonemeType.kw, 37 },
            { PhonemeType.l, 38 },
            { PhonemeType.ld, 39 },
            { PhonemeType.less, 40 },
            { PhonemeType.lf, 41 },
            { PhonemeType.lk, 42 },
            { PhonemeType.ln, 43 },
            { PhonemeType.lp, 44 },
            { PhonemeType.lt, 45 },
            { PhonemeType.m, 46 },
            { PhonemeType.mp, 47 },
            { PhonemeType.n, 48 },
            { PhonemeType.nd, 49 },
            { PhonemeType.ng, 50 },
            { PhonemeType.nk, 51 },
            { PhonemeType.nt, 52 },
            { PhonemeType.o, 53 },
            { PhonemeType.oh, 54 },
            { PhonemeType.oi, 55 },
            { PhonemeType.or, 56 },
            { PhonemeType.oo, 57 },
            { PhonemeType.ow, 58 },
            { PhonemeType.p, 59 },
            { PhonemeType.pl, 60 },
            { PhonemeType.pr, 61 },
            { PhonemeType.pre, 62 },
            { PhonemeType.pt, 63 },
            { PhonemeType.r, 64 },
            { PhonemeType.re, 65 },
            { PhonemeType.s, 66 },
            { PhonemeType.scr, 67 },
            { PhonemeType.sh, 68 },
            { PhonemeType.shr, 69 },
            { PhonemeType.sk, 70 },
            { PhonemeType.sl, 71 },
            { PhonemeType.sm, 72 },
            { PhonemeType.sn, 73 },
            { PhonemeType.sp, 74 },
            { PhonemeType.spl, 75 },
            { PhonemeType.spr, 76 },
            { PhonemeType.squ, 77 },
            { PhonemeType.st, 78 },
            { PhonemeType.str, 79 },
            { PhonemeType.sw, 80 },
            { PhonemeType.t, 81 },
            { PhonemeType.th, 82 },
            { PhonemeType.thh, 83 },
            { PhonemeType.thr, 84 },
            { PhonemeType.tr, 85 },
            { PhonemeType.u, 86 },
            { PhonemeType.ue, 87 },
            { PhonemeType.un, 88 },
            { PhonemeType.v, 89 },
            { PhonemeType.w, 90 },
            { PhonemeType.y, 91 },
            { PhonemeType.yue, 92 },
            { PhonemeType.z, 93 }
        };

        //init a dictionary to cache phoneme "key" values.
        private static Dictionary<string, PhonemeType> _cachedLookupKeys = new();

        /// <summary>
        /// Keys are the lowercased enum names, so PhonemeType.Silent becomes "silent"; the table
        /// keys stay distinct when lowercased, so Add never meets a duplicate.
        /// </summary>
        private static void CreateCachedDictionary()
        {
            foreach (var item in _phonemeInfo.Keys)
            {
                _cachedLookupKeys.Add(item.ToString().ToLower(), item);
            }
        }
    }
}
