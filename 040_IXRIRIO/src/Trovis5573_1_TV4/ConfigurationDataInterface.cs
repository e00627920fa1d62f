namespace IXRIRIO.Trovis5573_1_TV4 {
    using System;

    /// <summary>
    /// Routes each configuration operation on a version 210 device image to the 64-bit or 32-bit
    /// native library. The choice is made per call through IsWin64, and every method hands the
    /// image on by reference, so changes made by the native code are visible to the caller
    /// afterwards.
    /// </summary>
    public class RENVOTIX_210 {
        private static bool? bIsWin64;
        /// <summary>
        /// Chooses by the bitness of the running process, not of the operating system. A 32-bit
        /// process on a 64-bit Windows therefore takes the 32-bit branch.
        /// </summary>
        private static bool IsWin64() {
    		// The result is cached in a static nullable field, so the environment is queried only
    		// on the first call. Each RENVOTIX class keeps its own cache. Two threads racing here both
    		// write the same value, so the race does no harm.
    		bIsWin64 = bIsWin64 ?? Environment.Is64BitProcess;
            // After the assignment above the field always holds a value, so the conversion never
            // sees null and simply unwraps the cached flag.
            return Convert.ToBoolean(bIsWin64);
        }
        /// <summary>
        /// The image is passed by reference so that the native routine can rewrite it in place. The
        /// same holds for every other method of this class.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler) {
            // Every method returns right after the 64-bit call, so exactly one of the two
            // libraries is called per invocation.
            if (RENVOTIX_210.IsWin64() == true) {
                NativeMethods.RENVOTIX_210_64.ReglerKaltstart(ref pstRegler);
                return;
            }
            NativeMethods.RENVOTIX_210_32.ReglerKaltstart(ref pstRegler);
        }
        public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler) {
            if (RENVOTIX_210.IsWin64() == true) {
                NativeMethods.RENVOTIX_210_64.AnlageAendern(ref pstRegler);
                return;
            }
            NativeMethods.RENVOTIX_210_32.AnlageAendern(ref pstRegler);
        }
        /// <summary>
        /// nCOEbene and nFBNummer are passed to the native library unchanged. No range is checked
        /// on this side, so any limits come from the native code.
        /// </summary>
        public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer) {
            if (RENVOTIX_210.IsWin64() == true) {
                NativeMethods.RENVOTIX_210_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
                return;
            }
            NativeMethods.RENVOTIX_210_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
        }
        /// <summary>
        /// nFBParameterNummer addresses one parameter inside the function block given by nCOEbene
        /// and nFBNummer. No bounds are checked here.
        /// </summary>
        public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer) {
            if (RENVOTIX_210.IsWin64() == true) {
                NativeMethods.RENVOTIX_210_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
                return;
            }
            NativeMethods.RENVOTIX_210_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
        }
        public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler) {
            if (RENVOTIX_210.IsWin64() == true) {
                NativeMethods.RENVOTIX_210_64.GetVerriegelungen(ref pstRegler);
                return;
            }
            NativeMethods.RENVOTIX_210_32.GetVerriegelungen(ref pstRegler);
        }
        /// <summary>
        /// nRegelkreis is passed by reference. Its value after the call is whatever the native
        /// routine left in it, and callers read it as the result.
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis) {
            if (RENVOTIX_210.IsWin64() == true) {
                NativeMethods.RENVOTIX_210_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
                return;
            }
            NativeMethods.RENVOTIX_210_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
        }
        /// <summary>
        /// nFerienkreis is passed by reference and used as an output, in the same way as
        /// nRegelkreis above.
        /// </summary>
        public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis) {
            if (RENVOTIX_210.IsWin64() == true) {
                NativeMethods.RENVOTIX_210_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
                return;
            }
            NativeMethods.RENVOTIX_210_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
        }
        public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler) {
            if (RENVOTIX_210.IsWin64() == true) {
                NativeMethods.RENVOTIX_210_64.Versionskonvertierung(ref pstRegler);
                return;
            }
            NativeMethods.RENVOTIX_210_32.Versionskonvertierung(ref pstRegler);
        }
    }
    /// <summary>
    /// Version 200 counterpart of RENVOTIX_210, with the same process-bitness dispatch. The image type comes
    /// from the RENVOTIXAnbindung_200 namespace. The struct types of different versions are distinct, so
    /// an image cannot be sent to the library of another version.
    /// </summary>
    public class RENVOTIX_200 {
        private static bool? bIsWin64;
        /// <summary>
        /// This is a separate cache from the one in RENVOTIX_210. It is filled on the first call into
        /// this class.
        /// </summary>
        private static bool IsWin64() {
    		bIsWin64 = bIsWin64 ?? Environment.Is64BitProcess;
            return Convert.ToBoolean(bIsWin64);
        }
        /// <summary>
        /// Zurücksetzen von RENVOTIX_200 (intern)
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler) {
            if (RENVOTIX_200.IsWin64() == true) {
                NativeMethods.RENVOTIX_200_64.ReglerKaltstart(ref pstRegler);
                return;
            }
            NativeMethods.RENVOTIX_200_32.ReglerKaltstart(ref pstRegler);
        }
        /// <summary>
        /// Anlagenrücksetzung auf dem PC
        /// </summary>
        public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler) {
            if (RENVOTIX_200.IsWin64() == true) {
                NativeMethods.RENVOTIX_200_64.AnlageAendern(ref pstRegler);
                return;
            }
            NativeMethods.RENVOTIX_200_32.AnlageAendern(ref pstRegler);
        }
        /// <summary>
        /// Konstitentlöschung (Löschung Funktionsblock auf dem PC)
        /// </summary>
        public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer) {
            if (RENVOTIX_200.IsWin64() == true) {
                NativeMethods.RENVOTIX_200_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
                return;
            }
            NativeMethods.RENVOTIX_200_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
        }
        /// <summary>
        /// Konstitentenparameterlöschung (-freigabe auf dem PC)
        /// </summary>
        public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer) {
            if (RENVOTIX_200.IsWin64() == true) {
                NativeMethods.RENVOTIX_200_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
                return;
            }
            NativeMethods.RENVOTIX_200_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
        }
        /// <summary>
        /// Verriegelungen nach Vorrang    
        /// </summary>
        public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler) {
            if (RENVOTIX_200.IsWin64() == true) {
                NativeMethods.RENVOTIX_200_64.GetVerriegelungen(ref pstRegler);
                return;
            }
            NativeMethods.RENVOTIX_200_32.GetVerriegelungen(ref pstRegler);
        }
        /// <summary>
        /// Regelkreis der Range (der Stellgröße an LEGs übermittelt wird) nach Vorrang bestimmen
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis) {
            if (RENVOTIX_200.IsWin64() == true) {
                NativeMethods.RENVOTIX_200_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
                return;
            }
            NativeMethods.RENVOTIX_200_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
        }
        /// <summary>
        /// Initialisierung der Ferienkreisauswahl anhand der vorliegenden Betriebsart und Range
        /// </summary>
        public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis) {
            if (RENVOTIX_200.IsWin64() == true) {
                NativeMethods.RENVOTIX_200_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
                return;
            }
            NativeMethods.RENVOTIX_200_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
        }
        /// <summary>
        /// Anlagenkonvertierung beim Konfigurationsdatenupload
        /// </summary>
        public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler) {
            if (RENVOTIX_200.IsWin64() == true) {
                NativeMethods.RENVOTIX_200_64.Versionskonvertierung(ref pstRegler);
                return;
            }
            NativeMethods.RENVOTIX_200_32.Versionskonvertierung(ref pstRegler);
        }
    }
	/// <summary>
	/// Version 230 dispatcher. It is internal, unlike 200 and 210, so it can be reached only from
	/// inside this assembly.
	/// </summary>
	internal class RENVOTIX_230 {
		private static bool? bIsWin64;
		/// <summary>
		/// This is a per-class cache, evaluated at most once meaningfully per process. The bitness
		/// is taken from the running process.
		/// </summary>
		private static bool IsWin64() {
			bIsWin64 = bIsWin64 ?? Environment.Is64BitProcess;
			return Convert.ToBoolean(bIsWin64);
		}
		/// <summary>
		/// Zurücksetzen "Kaltstart"
		/// </summary>
		public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler) {
            if (RENVOTIX_230.IsWin64() == true) {
                NativeMethods.RENVOTIX_230_64.ReglerKaltstart(ref pstRegler);
                return;
            }
            NativeMethods.RENVOTIX_230_32.ReglerKaltstart(ref pstRegler);
        }

        public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_230.IsWin64() == true) {
				NativeMethods.RENVOTIX_230_64.AnlageAendern(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_230_32.AnlageAendern(ref pstRegler);
		}

		/// <summary>
		/// nCOEbene and nFBNummer are handed through unchecked.
		/// </summary>
		public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer) {
            if (RENVOTIX_230.IsWin64() == true) {
                NativeMethods.RENVOTIX_230_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
                return;
            }
            NativeMethods.RENVOTIX_230_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
        }

        public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer) {
            if (RENVOTIX_230.IsWin64() == true) {
                NativeMethods.RENVOTIX_230_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
                return;
            }
            NativeMethods.RENVOTIX_230_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
        }

        public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler) {
            if (RENVOTIX_230.IsWin64() == true) {
                NativeMethods.RENVOTIX_230_64.GetVerriegelungen(ref pstRegler);
                return;
            }
            NativeMethods.RENVOTIX_230_32.GetVerriegelungen(ref pstRegler);
        }

        /// <summary>
        /// nRegelkreis carries the native result back to the caller.
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis) {
            if (RENVOTIX_230.IsWin64() == true) {
                NativeMethods.RENVOTIX_230_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
                return;
            }
            NativeMethods.RENVOTIX_230_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
        }

        /// <summary>
        /// nFerienkreis carries the native result back to the caller.
        /// </summary>
        public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis) {
            if (RENVOTIX_230.IsWin64() == true) {
                NativeMethods.RENVOTIX_230_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
                return;
            }
            NativeMethods.RENVOTIX_230_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
        }

        public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler) {
            if (RENVOTIX_230.IsWin64() == true) {
                NativeMethods.RENVOTIX_230_64.Versionskonvertierung(ref pstRegler);
                return;
            }
            NativeMethods.RENVOTIX_230_32.Versionskonvertierung(ref pstRegler);
        }
    }

    /// <summary>
    /// Version 240 dispatcher. It follows the same pattern, with the image type from
    /// RENVOTIXAnbindung_240.
    /// </summary>
    internal class RENVOTIX_240 {
		private static bool? bIsWin64;
		/// <summary>
		/// This is a separate cached process-bitness flag, independent of the other versions.
		/// </summary>
		private static bool IsWin64() {
			bIsWin64 = bIsWin64 ?? Environment.Is64BitProcess;
			return Convert.ToBoolean(bIsWin64);
		}
		/// <summary>
		/// Rücksetzung auf dem Regler im Bedieneinsprung:
		/// Funktionsblockinitialisierung
		/// Verriegelungssetzung
		/// Pruefung der Parameter im Funktionsblock auf Gueltigkeit
		/// </summary>
		public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_240.IsWin64() == true) {
				NativeMethods.RENVOTIX_240_64.ReglerKaltstart(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_240_32.ReglerKaltstart(ref pstRegler);
		}
		/// <summary>
		/// Anlagenrücksetzung auf dem PC
		/// </summary>
		public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_240.IsWin64() == true) {
				NativeMethods.RENVOTIX_240_64.AnlageAendern(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_240_32.AnlageAendern(ref pstRegler);
		}
		/// <summary>
		/// Konstitentlöschung (Löschung Funktionsblock auf dem PC)
		/// </summary>
		public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer) {
			if (RENVOTIX_240.IsWin64() == true) {
				NativeMethods.RENVOTIX_240_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
				return;
			}
			NativeMethods.RENVOTIX_240_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
		}
		/// <summary>
		/// Konstitentenparameterlöschung (-freigabe auf dem PC)
		/// </summary>
		public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer) {
			if (RENVOTIX_240.IsWin64() == true) {
				NativeMethods.RENVOTIX_240_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
				return;
			}
			NativeMethods.RENVOTIX_240_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
		}
		/// <summary>
		/// Verriegelungen setzen
		/// </summary>
		public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_240.IsWin64() == true) {
				NativeMethods.RENVOTIX_240_64.GetVerriegelungen(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_240_32.GetVerriegelungen(ref pstRegler);
		}
		/// <summary>
		/// bestimme welche Regelkreise die Range für den Stellantrieb treibt
		/// </summary>
		public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis) {
			if (RENVOTIX_240.IsWin64() == true) {
				NativeMethods.RENVOTIX_240_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
				return;
			}
			NativeMethods.RENVOTIX_240_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
		}
		/// <summary>
		/// bestimme das nFerienkreis basierend auf der Betriebsart und welche Range der Stellantrieb fährt
		/// </summary>
		public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis) {
			if (RENVOTIX_240.IsWin64() == true) {
				NativeMethods.RENVOTIX_240_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
				return;
			}
			NativeMethods.RENVOTIX_240_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
		}
		/// <summary>
		/// Uses if/else instead of an early return. Either way exactly one library is called.
		/// </summary>
		public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_240.IsWin64() == true) {
				NativeMethods.RENVOTIX_240_64.Versionskonvertierung(ref pstRegler);
			} else {
                NativeMethods.RENVOTIX_240_32.Versionskonvertierung(ref pstRegler);
            }
		}
	}
	/// <summary>
	/// Version 250 dispatcher, following the same pattern as the 240 dispatcher.
	/// </summary>
	internal class RENVOTIX_250 {
		private static bool? bIsWin64;
		/// <summary>
		/// This is a per-class cache of the process bitness, filled on first use.
		/// </summary>
		private static bool IsWin64() {
			bIsWin64 = bIsWin64 ?? Environment.Is64BitProcess;
			return Convert.ToBoolean(bIsWin64);
		}
		/// <summary>
		/// Rücksetzung auf dem Regler im Bedieneinsprung:
		/// Funktionsblockinitialisierung
		/// Verriegelungssetzung
		/// Pruefung der Parameter im Funktionsblock auf Gueltigkeit
		/// </summary>
		public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_250.IsWin64() == true) {
				NativeMethods.RENVOTIX_250_64.ReglerKaltstart(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_250_32.ReglerKaltstart(ref pstRegler);
		}
		/// <summary>
		/// Anlagenrücksetzung auf dem PC
		/// </summary>
		public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_250.IsWin64() == true) {
				NativeMethods.RENVOTIX_250_64.AnlageAendern(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_250_32.AnlageAendern(ref pstRegler);
		}
		/// <summary>
		/// Konstitentlöschung (Löschung Funktionsblock auf dem PC)
		/// </summary>
		public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer) {
			if (RENVOTIX_250.IsWin64() == true) {
				NativeMethods.RENVOTIX_250_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
				return;
			}
			NativeMethods.RENVOTIX_250_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
		}
		/// <summary>
		/// Konstitentenparameterlöschung (-freigabe auf dem PC)
		/// </summary>
		public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer) {
			if (RENVOTIX_250.IsWin64() == true) {
				NativeMethods.RENVOTIX_250_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
				return;
			}
			NativeMethods.RENVOTIX_250_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
		}
		/// <summary>
		/// Verriegelungen setzen
		/// </summary>
		public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_250.IsWin64() == true) {
				NativeMethods.RENVOTIX_250_64.GetVerriegelungen(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_250_32.GetVerriegelungen(ref pstRegler);
		}
		/// <summary>
		/// bestimme welche Regelkreise die Range für den Stellantrieb treibt
		/// </summary>
		public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis) {
			if (RENVOTIX_250.IsWin64() == true) {
				NativeMethods.RENVOTIX_250_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
				return;
			}
			NativeMethods.RENVOTIX_250_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
		}
		/// <summary>
		/// bestimme das nFerienkreis basierend auf der Betriebsart und welche Range der Stellantrieb fährt
		/// </summary>
		public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis) {
			if (RENVOTIX_250.IsWin64() == true) {
				NativeMethods.RENVOTIX_250_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
				return;
			}
			NativeMethods.RENVOTIX_250_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
		}
		/// <summary>
		/// Exactly one of the two branches runs, chosen by the cached process bitness.
		/// </summary>
		public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_250.IsWin64() == true) {
				NativeMethods.RENVOTIX_250_64.Versionskonvertierung(ref pstRegler);
			} else {
				NativeMethods.RENVOTIX_250_32.Versionskonvertierung(ref pstRegler);
			}
		}
	}
    /// <summary>
    /// Version 260 dispatcher, following the same pattern as the earlier versions.
    /// </summary>
    internal class RENVOTIX_260 {
		private static bool? bIsWin64;
		/// <summary>
		/// The cache is filled on the first call into this class. It depends on the running
		/// process, not on the operating system.
		/// </summary>
		private static bool IsWin64() {
			bIsWin64 = bIsWin64 ?? Environment.Is64BitProcess;
			return Convert.ToBoolean(bIsWin64);
		}
		/// <summary>
		/// Rücksetzung auf dem Regler im Bedieneinsprung:
		/// Funktionsblockinitialisierung
		/// Verriegelungssetzung
		/// Pruefung der Parameter im Funktionsblock auf Gueltigkeit
		/// </summary>
		public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_260.IsWin64() == true) {
				NativeMethods.RENVOTIX_260_64.ReglerKaltstart(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_260_32.ReglerKaltstart(ref pstRegler);
		}
		/// <summary>
		/// Anlagenrücksetzung auf dem PC
		/// </summary>
		public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_260.IsWin64() == true) {
				NativeMethods.RENVOTIX_260_64.AnlageAendern(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_260_32.AnlageAendern(ref pstRegler);
		}
		/// <summary>
		/// Konstitentlöschung (Löschung Funktionsblock auf dem PC)
		/// </summary>
		public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer) {
			if (RENVOTIX_260.IsWin64() == true) {
				NativeMethods.RENVOTIX_260_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
				return;
			}
			NativeMethods.RENVOTIX_260_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
		}
		/// <summary>
		/// Konstitentenparameterlöschung (-freigabe auf dem PC)
		/// </summary>
		public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer) {
			if (RENVOTIX_260.IsWin64() == true) {
				NativeMethods.RENVOTIX_260_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
				return;
			}
			NativeMethods.RENVOTIX_260_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
		}
		/// <summary>
		/// Verriegelungen setzen
		/// </summary>
		public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_260.IsWin64() == true) {
				NativeMethods.RENVOTIX_260_64.GetVerriegelungen(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_260_32.GetVerriegelungen(ref pstRegler);
		}
		/// <summary>
		/// bestimme welche Regelkreise die Range für den Stellantrieb treibt
		/// </summary>
		public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis) {
			if (RENVOTIX_260.IsWin64() == true) {
				NativeMethods.RENVOTIX_260_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
				return;
			}
			NativeMethods.RENVOTIX_260_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
		}
		/// <summary>
		/// bestimme das nFerienkreis basierend auf der Betriebsart und welche Range der Stellantrieb fährt
		/// </summary>
		public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis) {
			if (RENVOTIX_260.IsWin64() == true) {
				NativeMethods.RENVOTIX_260_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
				return;
			}
			NativeMethods.RENVOTIX_260_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
		}
		/// <summary>
		/// Exactly one library call is made per invocation.
		/// </summary>
		public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_260.IsWin64() == true) {
				NativeMethods.RENVOTIX_260_64.Versionskonvertierung(ref pstRegler);
			} else {
				NativeMethods.RENVOTIX_260_32.Versionskonvertierung(ref pstRegler);
			}
		}
	}
	/// <summary>
	/// Version 300 dispatcher, following the same pattern as the earlier versions.
	/// </summary>
	internal class RENVOTIX_300 {
		private static bool? bIsWin64;
		/// <summary>
		/// This is a per-class cache of the process bitness.
		/// </summary>
		private static bool IsWin64() {
			bIsWin64 = bIsWin64 ?? Environment.Is64BitProcess;
			return Convert.ToBoolean(bIsWin64);
		}
		/// <summary>
		/// Rücksetzung auf dem Regler im Bedieneinsprung:
		/// Funktionsblockinitialisierung
		/// Verriegelungssetzung
		/// Pruefung der Parameter im Funktionsblock auf Gueltigkeit
		/// </summary>
		public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_300.IsWin64() == true) {
				NativeMethods.RENVOTIX_300_64.ReglerKaltstart(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_300_32.ReglerKaltstart(ref pstRegler);
		}
		/// <summary>
		/// Anlagenrücksetzung auf dem PC
		/// </summary>
		public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_300.IsWin64() == true) {
				NativeMethods.RENVOTIX_300_64.AnlageAendern(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_300_32.AnlageAendern(ref pstRegler);
		}
		/// <summary>
		/// Konstitentlöschung (Löschung Funktionsblock auf dem PC)
		/// </summary>
		public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer) {
			if (RENVOTIX_300.IsWin64() == true) {
				NativeMethods.RENVOTIX_300_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
				return;
			}
			NativeMethods.RENVOTIX_300_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
		}
		/// <summary>
		/// Konstitentenparameterlöschung (-freigabe auf dem PC)
		/// </summary>
		public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer) {
			if (RENVOTIX_300.IsWin64() == true) {
				NativeMethods.RENVOTIX_300_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
				return;
			}
			NativeMethods.RENVOTIX_300_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
		}
		/// <summary>
		/// Verriegelungen setzen
		/// </summary>
		public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_300.IsWin64() == true) {
				NativeMethods.RENVOTIX_300_64.GetVerriegelungen(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_300_32.GetVerriegelungen(ref pstRegler);
		}
		/// <summary>
		/// bestimme welche Regelkreise die Range für den Stellantrieb treibt
		/// </summary>
		public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis) {
			if (RENVOTIX_300.IsWin64() == true) {
				NativeMethods.RENVOTIX_300_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
				return;
			}
			NativeMethods.RENVOTIX_300_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
		}
		/// <summary>
		/// bestimme das nFerienkreis basierend auf der Betriebsart und welche Range der Stellantrieb fährt
		/// </summary>
		public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis) {
			if (RENVOTIX_300.IsWin64() == true) {
				NativeMethods.RENVOTIX_300_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
				return;
			}
			NativeMethods.RENVOTIX_300_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
		}
		/// <summary>
		/// Exactly one library call is made per invocation.
		/// </summary>
		public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_300.IsWin64() == true) {
				NativeMethods.RENVOTIX_300_64.Versionskonvertierung(ref pstRegler);
			} else {
				NativeMethods.RENVOTIX_300_32.Versionskonvertierung(ref pstRegler);
			}
		}
	}
	/// <summary>
	/// Version 302 dispatcher, following the same pattern as the earlier versions.
	/// </summary>
	internal class RENVOTIX_302 {
		private static bool? bIsWin64;
		/// <summary>
		/// This is a per-class cache of the process bitness.
		/// </summary>
		private static bool IsWin64() {
			bIsWin64 = bIsWin64 ?? Environment.Is64BitProcess;
			return Convert.ToBoolean(bIsWin64);
		}
		/// <summary>
		/// Rücksetzung auf dem Regler im Bedieneinsprung:
		/// Funktionsblockinitialisierung
		/// Verriegelungssetzung
		/// Pruefung der Parameter im Funktionsblock auf Gueltigkeit
		/// </summary>
		public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_302.IsWin64() == true) {
				NativeMethods.RENVOTIX_302_64.ReglerKaltstart(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_302_32.ReglerKaltstart(ref pstRegler);
		}
		/// <summary>
		/// Anlagenrücksetzung auf dem PC
		/// </summary>
		public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_302.IsWin64() == true) {
				NativeMethods.RENVOTIX_302_64.AnlageAendern(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_302_32.AnlageAendern(ref pstRegler);
		}
		/// <summary>
		/// Konstitentlöschung (Löschung Funktionsblock auf dem PC)
		/// </summary>
		public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer) {
			if (RENVOTIX_302.IsWin64() == true) {
				NativeMethods.RENVOTIX_302_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
				return;
			}
			NativeMethods.RENVOTIX_302_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
		}
		/// <summary>
		/// Konstitentenparameterlöschung (-freigabe auf dem PC)
		/// </summary>
		public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer) {
			if (RENVOTIX_302.IsWin64() == true) {
				NativeMethods.RENVOTIX_302_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
				return;
			}
			NativeMethods.RENVOTIX_302_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
		}
		/// <summary>
		/// Verriegelungen setzen
		/// </summary>
		public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_302.IsWin64() == true) {
				NativeMethods.RENVOTIX_302_64.GetVerriegelungen(ref pstRegler);
				return;
			}
			NativeMethods.RENVOTIX_302_32.GetVerriegelungen(ref pstRegler);
		}
		/// <summary>
		/// bestimme welche Regelkreise die Range für den Stellantrieb treibt
		/// </summary>
		public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis) {
			if (RENVOTIX_302.IsWin64() == true) {
				NativeMethods.RENVOTIX_302_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
				return;
			}
			NativeMethods.RENVOTIX_302_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
		}
		/// <summary>
		/// bestimme das nFerienkreis basierend auf der Betriebsart und welche Range der Stellantrieb fährt
		/// </summary>
		public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis) {
			if (RENVOTIX_302.IsWin64() == true) {
				NativeMethods.RENVOTIX_302_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
				return;
			}
			NativeMethods.RENVOTIX_302_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
		}
		/// <summary>
		/// Exactly one library call is made per invocation.
		/// </summary>
		public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler) {
			if (RENVOTIX_302.IsWin64() == true) {
				NativeMethods.RENVOTIX_302_64.Versionskonvertierung(ref pstRegler);
			} else {
                NativeMethods.RENVOTIX_302_32.Versionskonvertierung(ref pstRegler);
            }
		}
	}
}
