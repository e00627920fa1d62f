/*
 * Holds the geometry of one container (angle or type, bottom shape, diameter, length, volume,
 * bottom radii) and a 16-point characteristic. It reads these from a flat parameter list, writes
 * them back, and recomputes the dependent sizes when one of them is edited. extractData consumes a
 * fixed layout of 50 list items, and updateData writes the same 50 positions back with visibility
 * and editability flags. Between the two, setData sends each kind of edit to a *_Changed handler.
 * For the cylinder-like types, GetD, GetL and GetV recompute their value only under D_LOCKED,
 * L_LOCKED and V_LOCKED respectively and otherwise return the stored field, so handlers switch
 * m_constant briefly to force a recalculation. GetFilling maps a height to a filled volume per
 * type, and GetFillingHeight inverts it by bisection; together they link mark height, mark volume
 * and limit percentage.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;

namespace IXRIRIO.Trovis5006_TV4
{
  //all user data will be stored here
  internal class CContainer
  {
    //constants
    internal const int NUM_LINE_DATA = 16 ; //number of entries in the characteristic  
	  /// <summary>
	  /// Stopping tolerance shared by the bisection loops in GetFillingHeight and Approximate_D_R_r
	  /// and the diameter loops in L_Changed and V_Changed; checkVolumeRateMessage also compares
	  /// against it.
	  /// </summary>
	  private  const double PRECISION  = 0.0000001; //to decide when iteration shall stop  

	  //member data
	  private TContainerType m_nType;
	  private TContainerBottom m_nBottom;
	  private double m_D; //ROHRDURCHMESSER   1-> "Diameter"
	  protected double m_V; //PEGELRAUMINHALT
	  protected double m_Hmark; //FUELLSTAND   
	  protected double m_Vmark; //FUERAHME
	  private double m_L; //LAENGE
	  /// <summary>
	  /// The angle, not m_nType, decides the type in every calculation through getTypeFromAngle;
	  /// m_nType is only read from the list and turned into an angle by Type_Changed.
	  /// </summary>
	  private TContainerAngle m_nAngle;
    protected int m_nlimitVolumeInPercent; //GRENZFUELLUNG ___ ALARMVALUETYPE CMaxFUELLUNG->percent
	  private TContainerConstant m_constant;   
    /// <summary>
    /// Lock saved by Type_Changed when the type becomes TYPE_KUGEL (which forces L_LOCKED) and
    /// restored into m_constant for any other type.
    /// </summary>
    private TContainerConstant m_oldConstant; //WhichSizeNot Changes
	  private double m_r; //BEHAELTERGROESSE_RADIUSR
	  private double m_R; //BEHAELTERGROESSE_RADIUSR
	  private TContainerReferenceVolumeRate m_nChooseVolumeRate; //CHOOSERATE
    /// <summary>
    /// Sixteen (x, y) points; computeCharacteristicFill puts heights in column 0 and matching
    /// volumes in column 1, while ComputeCharacteristicFlow and ComputeCharacteristicDiff fill
    /// other pairs. Row 15 is the end point that GetH, GetL, GetV and characteristicChanged read.
    /// </summary>
    protected double[,] m_line = new double[NUM_LINE_DATA, 2]; //FUELLUNGSKURVE

	  //Tables for some rounding like plastik.c sourcecode
	  private static int[] g_tableA = new int[NUM_LINE_DATA] { 0, 9900, 20300, 31500, 43700, 57400, 73800, 100000, 0, 26200, 42600,  56300,   68500,  79700,  90100, 100000 };
	  /// <summary>
	  /// computeCharacteristicFill divides these entries by 100000 to get fractions: table A of Hb
	  /// for TYPE_STEHEND with a curved bottom, table C of m_D for TYPE_LIEGEND, table F of m_D for
	  /// TYPE_KUGEL.
	  /// </summary>
	  private static int[] g_tableC = new int[NUM_LINE_DATA] { 0, 2300,  5700,  9900, 14900, 20700, 27500, 36000,  64000,  72500,  79300, 85100, 90100,  94300,  97700, 100000 };
	  private static int[] g_tableF = new int[NUM_LINE_DATA] { 0, 4300,  8800, 13600, 18700, 24300, 30500, 38100,  61900,  69500,  75700, 81300, 86400,  91200,  95700, 100000 };
	  //Constructor
	  internal CContainer()
	  {
		  // Sizes stay zero until extractData or setDefault fills them.
		  m_nAngle = TContainerAngle.ANGLE_STEHEND;
		  m_nType = TContainerType.TYPE_STEHEND;
		  m_nBottom = TContainerBottom.BOTTOM_EBEN;
	  }

	  /// <summary>
	  /// Derived from m_nAngle on every read, so it can differ from m_nType until Type_Changed sets
	  /// the angle from the stored type.
	  /// </summary>
	  internal TContainerType Type => getTypeFromAngle(m_nAngle); //Getter

	  internal TContainerBottom Bottom => m_nBottom; //Getter
	  internal double Diameter => m_D;
	  internal double V { get { return m_V; } set { m_V = value; } }
	  internal double Hmark => m_Hmark;
	  public double Vmark { get { return m_Vmark; } set { m_Vmark = value; } }
	  internal double Length => m_L;
	  /// <summary>
	  /// The enum value of the angle as a number; updateData writes it unchanged.
	  /// </summary>
	  internal double Angle => (double)m_nAngle;
	  internal int limitVolumeInPercent { get { return m_nlimitVolumeInPercent; } set { m_nlimitVolumeInPercent = value; } }
	  internal TContainerConstant Constant { get { return m_constant; } set { m_constant = value; } }
	  internal double Radius => m_R;

	  public TContainerReferenceVolumeRate NChooseVolumeRate { get { return m_nChooseVolumeRate; } set { m_nChooseVolumeRate = value; } }
	  public double[,] Line { get { return m_line; } set { m_line = value; } }


    
    /// <summary>
    /// Last characteristic point, the same end point GetH and GetV use for TYPE_FROMCHARACTERISTIC.
    /// </summary>
    public double getH16() { return m_line[15, 0]; }
    public double getV16() { return m_line[15, 1]; }
    

    /// <summary>
    /// Dish height: zero for BOTTOM_EBEN, else R - sqrt((R - r)² - (D/2 - r)²). With the setDefault
    /// sizes D = 2, R = 1.6, r = 0.308: 1.292² - 0.692² = 1.1904, its root ≈ 1.0911, so Hb ≈ 0.509.
    /// Not clamped here; GetV and GetFilling cap it at L/2.
    /// </summary>
    private double Get_Hb()
	  {
		  double Hb;
      if(m_nBottom == TContainerBottom.BOTTOM_EBEN)//    BOTTOM_EBEN = 0,
        Hb = 0;
		  else
			  Hb = m_R - 1.0 * Math.Sqrt((m_R - m_r) * (m_R - m_r) - (m_D / 2.0 - m_r) * (m_D / 2.0 - m_r));
		  return Hb;
	  }
    //rv_GetH
    internal double GetH()
	  {
		  double h;
      // Level height per type; GetFillingHeight uses it as the upper search bound and updateData
      // compares the mark height with it.
      switch (getTypeFromAngle(m_nAngle)) 
      {
        case TContainerType.TYPE_STEHEND: h = m_L; break; // 0-> stehend
        case TContainerType.TYPE_LIEGEND: h = m_D; break; // 1-> liegend
        case TContainerType.TYPE_SCHRAEG: h = Math.Min(m_L, m_D); break; // 2-> schraeg
        case TContainerType.TYPE_KUGEL: h = m_D; break; // 3-> kugel
        case TContainerType.TYPE_FROMCHARACTERISTIC: h = m_line[15, 0]; break; // 4-> kennlinie	

        default: throw new Exception("Unknown container type.");
      }
		  return h;
	  }

	  /// <summary>
	  /// Inverse of getTypeFromAngle for four types; TYPE_SCHRAEG has no mapping and reaches the
	  /// throw.
	  /// </summary>
	  TContainerAngle getAngleFromType(TContainerType a_nType)
    {
      if (a_nType == TContainerType.TYPE_STEHEND) return TContainerAngle.ANGLE_STEHEND;
      else if (a_nType == TContainerType.TYPE_LIEGEND) return TContainerAngle.ANGLE_LIEGEND;
      else if (a_nType == TContainerType.TYPE_KUGEL) return TContainerAngle.ANGLE_KUGEL;
      else if (a_nType == TContainerType.TYPE_FROMCHARACTERISTIC) return TContainerAngle.ANGLE_FROMCHARACTERISTIC;
      else throw new Exception("Unknown container type");
    }

    //rv_GetD
    double GetD()
    {
      double d;
      if (isTypeKugel())//Ist es einen Kugelbehalter
      {
        // Since 4π/3/8 equals π/6, this is the cube root of 6V/π computed through Exp and Log; V =
        // 8π/6 gives d = 2. V = 0 makes Log return negative infinity and d zero.
        d = Math.Exp(Math.Log(m_V / (4.0 * Math.PI / 3.0 / 8.0)) / 3.0);
			  return d;
      }
      else if(m_constant == TContainerConstant.L_LOCKED || m_constant == TContainerConstant.V_LOCKED) 
      {
        // Under L_LOCKED or V_LOCKED the diameter is an input and is returned as it is.
        return m_D;
      }
      double Hb = Get_Hb();
		  d = 0.0;

      TContainerType nType = getTypeFromAngle(m_nAngle);
		  switch (nType)
      {
        case TContainerType.TYPE_STEHEND: // cylindrical
        case TContainerType.TYPE_LIEGEND:
        case TContainerType.TYPE_SCHRAEG:
          if (m_constant == TContainerConstant.D_LOCKED) //if_1
          {
            if (m_L == 0.0)
              return 0.0;
            // The divisor (L - 2Hb)/4 + Hb/3 equals L/4 - Hb/6, which is negative when L < 2Hb/3,
            // so the stored diameter is kept instead of taking a root of a negative ratio.
            if (m_L < 2.0 * Hb / 3.0)
              return m_D;
            // Solves V = π·d²·((L - 2Hb)/4 + Hb/3), the GetV formula, for d. Hb still comes from
            // the current m_D, m_R and m_r, so one call is one step; L_Changed and V_Changed
            // repeat it with D_Changed until d settles.
            d = Math.Sqrt(m_V / Math.PI / ((m_L - 2.0 * Hb) / 4.0 + Hb / 3.0));
          }
          break;

        default:
          throw new Exception("Unknown container type.");
      }//switch_2
		  return d;
	  }

	  //rv_GetL
	  double GetL()
	  {
      // For TYPE_FROMCHARACTERISTIC the length is the last characteristic height.
      if(isTypeFromCharacteristic())
        return m_line[15, 0];

      // Length is an input under D_LOCKED or V_LOCKED, and a sphere keeps whatever m_L holds.
      if (m_constant == TContainerConstant.D_LOCKED || m_constant == TContainerConstant.V_LOCKED || isTypeKugel())
      {
        return m_L;
      }
      double Hb = Get_Hb();
      double l = 0.0;
      TContainerType nType = getTypeFromAngle(m_nAngle);
      switch (nType)
      {
        case TContainerType.TYPE_STEHEND:
        case TContainerType.TYPE_LIEGEND:
        case TContainerType.TYPE_SCHRAEG:
          if (m_constant == TContainerConstant.L_LOCKED)//if_1
          {
            // Inverse of GetV: removes two dishes of π/6·D²·Hb, divides by the cross-section
            // π/4·D² and adds both dish heights. With V = 20.925, D = 2, Hb ≈ 0.509: (20.925 -
            // 2.132)/π + 1.018 ≈ 7.0. D = 0 gives 0 instead of dividing by zero.
            if (m_D == 0.0) l = 0.0;
              else l = (m_V - Math.PI / 3.0 * m_D * m_D * Hb) / (Math.PI / 4.0 * m_D * m_D) + 2.0 * Hb;
          }
          break;

        default:
          throw new Exception("Unknown container type.");
      }//switch_2
		  return l;
	  }

	  //rv_GetV
	  double GetV()
	  {
      // Characteristic and sphere volumes are computed whatever the lock.
      if(isTypeFromCharacteristic())
        return m_line[15, 1];

      if (isTypeKugel()) //if_1
      {
        return m_D * m_D * m_D * Math.PI / 6.0;
      }
      else if (m_constant == TContainerConstant.D_LOCKED || m_constant == TContainerConstant.L_LOCKED)
      {
        // Volume is an input under D_LOCKED or L_LOCKED; callers that need it recomputed set
        // V_LOCKED around the call.
        return m_V;
      }
      // Capping each dish at half the length keeps the cylinder part L - 2Hb from going negative.
      double Hb = Math.Min(m_L / 2.0, Get_Hb());
      double v = 0.0;

      TContainerType nType = getTypeFromAngle(m_nAngle);
      switch (nType)
      {
        case TContainerType.TYPE_STEHEND:
        case TContainerType.TYPE_LIEGEND:
        case TContainerType.TYPE_SCHRAEG:
          if (m_constant == TContainerConstant.V_LOCKED)//if_1
          {
            // Cylinder between the dishes plus two dishes. With D = 2, L = 7, Hb ≈ 0.509: 5.982·π
            // ≈ 18.793 plus 2·1.066 gives 20.925, the setDefault volume.
            double v_kalotte = (Math.PI / 6) * m_D * m_D * Hb;
            v = (m_L - 2.0 * Hb) * (m_D * m_D) * Math.PI / 4 + 2.0 * v_kalotte;
          }
          break;

        default:
          throw new Exception("Unknown container type.");
      }//switch_2
		  return v;
	  }

	  //rv_GetFilling
	  public double GetFilling(double a_fHeight)
	  {
		  // Returned unchanged for TYPE_SCHRAEG, which has no case below, and for a characteristic
		  // height that no segment covers.
		  double f = 1.0;

      double Hb = Math.Min(m_L / 2.0, Get_Hb());
		  double fFillingBottom, fFillingMiddle, fFillingTop = 0.0;
      TContainerType nType = getTypeFromAngle(m_nAngle);
		  switch (nType)
      {
        case TContainerType.TYPE_STEHEND:
          fFillingBottom = 0.0; fFillingMiddle = 0.0; fFillingTop = 0.0;
          // Three zones for TYPE_STEHEND: lower dish, cylinder, upper dish. Once the level passes
          // Hb the whole lower dish π/6·D²·Hb counts.
          if (a_fHeight > Hb)//if_1
          {
            fFillingBottom = Math.PI / 6 * m_D * m_D * Hb;
            if (a_fHeight > (m_L - Hb))//if_2
            {
              fFillingMiddle = (m_L - 2.0 * Hb) * m_D * m_D * Math.PI / 4;
              // With x = height - (L - Hb) inside the upper dish, π/4·D²·x·(1 - x²/(3Hb²)) reaches
              // π/6·D²·Hb, a full dish, at x = Hb.
              fFillingTop = Math.PI / 4 * m_D * m_D * (a_fHeight - m_L + Hb) * (1.0 - (a_fHeight - m_L + Hb) * (a_fHeight - m_L + Hb) / 3.0 / Hb / Hb);
            }
            else
            {
              // Partly filled cylinder. Example with setDefault sizes at height 1.0: 1.066 + π·(1
              // - 0.509) ≈ 1.066 + 1.543 ≈ 2.609.
              fFillingTop = Math.PI / 4 * m_D * m_D * (a_fHeight - Hb);
            }
          }
          else
          {
            // Inside the lower dish; at h = Hb this gives π/6·D²·Hb, so it joins the zone above
            // without a step. Hb ≤ 0 adds nothing.
            fFillingBottom = (Hb <= 0.0) ? 0.0 : Math.PI / 4 * m_D * m_D / Hb * a_fHeight * a_fHeight * (1.0 - a_fHeight / 3.0 / Hb);
          }
          f = fFillingBottom + fFillingMiddle + fFillingTop;
          break;

        case TContainerType.TYPE_LIEGEND: // horizontal
          if (m_D == 0.0) //if_1
          {
            f = 0.0;
          }
          else
          {
            // fColumn is the cap volume π·h²·(D/2 - h/3) scaled by Hb/D; alpha = 2h/D runs from 0
            // at h = 0 to 2 at h = D.
            double fColumn = Math.PI * a_fHeight * a_fHeight * (m_D / 2.0 - a_fHeight / 3.0) * Hb / m_D;
            double alpha = 2.0 * a_fHeight / m_D;
            // Circular segment area times the length between the dishes. At h = D/2, alpha = 1, so
            // the area is D²/4·π/2, half the circle.
            f = (m_L - 2.0 * Hb) * m_D * m_D / 4.0 * (Math.Acos(1.0 - alpha) - (1.0 - alpha) * Math.Sqrt(alpha * (2 - alpha))) + 2.0 * fColumn;
          }
          break;

        case TContainerType.TYPE_KUGEL:
          // At h = D this is π·D²·D/6, the whole sphere.
          f = Math.PI * a_fHeight * a_fHeight * (m_D / 2.0 - a_fHeight / 3.0);
          break;

        case TContainerType.TYPE_FROMCHARACTERISTIC:
          // An exact match with the last height returns the last volume without interpolating.
          if (m_line[15, 0] == a_fHeight) //if_1
          {
            f = m_line[15, 1];
          }
          else
          {
            // Searches from the top and takes the first segment whose lower height is below the
            // asked height; above the last point this extrapolates along the top segment.
            for (int n = 14; n >= 0; n--) //for_1
            {
              if (m_line[n, 0] < a_fHeight) //if_2
              {
                // Equal heights would divide by zero, so the search stops and f keeps 1.0.
                if (m_line[n + 1, 0] == m_line[n, 0])
                  break;

                // Linear interpolation rearranged; points (1, 2) and (3, 6) at h = 2 give (8 - 6 +
                // 6)/2 = 4.
                f = (a_fHeight * (m_line[n + 1, 1] - m_line[n, 1]) - m_line[n + 1, 1] * m_line[n, 0] + m_line[n, 1] * m_line[n + 1, 0]) / (m_line[n + 1, 0] - m_line[n, 0]);
                break;
              }
            }//for_1
          }
          break;
      }//switch

		  return f;
	  }

	  //rv_GetFillingHeight
	  internal double GetFillingHeight(double a_rVolume)
	  {
		  // Bisection between rh_old = 0 and rh = GetH(), which relies on GetFilling rising with
		  // height.
		  double rh = GetH();
		  double rh_old;
		  double Hsave, Vsave;
		  double Vmid;
		  double rVneu, rValt;

		  rh_old = 0.0;
		  Vmid = a_rVolume;

		  // A volume outside what the vessel holds between empty and full yields 0.0 without
		  // searching.
		  if(GetFilling(0.0) > a_rVolume || GetFilling(GetH()) < a_rVolume)
			  return 0.0;

		  do //do_1
		  {
			  Vsave = Vmid;
			  // Midpoint of the bracket; a volume above the target lowers the upper bound,
			  // otherwise the lower bound rises.
			  Hsave = (rh + rh_old) / 2.0;
			  Vmid = GetFilling(Hsave);
        if (Vmid > a_rVolume) //if_1
        {
          rh = Hsave;
        }
        else
        {
          rh_old = Hsave;
        }

        // The loop ends when the target is within PRECISION or two successive midpoints give the
        // same volume.
        rVneu = Vmid;
			  rValt = Vsave;
		  }while (rVneu != rValt && Math.Abs(a_rVolume - Vmid) > PRECISION);

		  // The last midpoint tried is returned, not a bound.
		  return Hsave;
	  }

	  //rv_ApproximateD_R_r
	  bool Approximate_D_R_r()
	  {
      TContainerConstant eLocked;
		  double d, d_high, d_low, v, v_last;
		  double R_save;

		  //Store old values
		  eLocked = m_constant;
		  // Kept so the default bottom case never shrinks a larger R.
		  R_save = m_R;

		  //Step 1: calculate d
		  d_low = 0.0;
		  // Bisection on the diameter between 0 and 30; a volume that needs more leaves m_D close
		  // to 30.
		  d_high = 30.0;
	  	v_last = m_V;
      v = m_V;

		  do //do_1
		  {
			  v_last = v;
			  m_D = (d_high + d_low) / 2.0;
			  //Calculate r and R from bottom type.
			  switch(m_nBottom)
			  {
          case TContainerBottom.BOTTOM_KLOE: m_R = m_D; m_r = 0.1 * m_D; break;
          case TContainerBottom.BOTTOM_KORB: m_R = 0.8 * m_D; m_r = 0.154 * m_D; break;
          // Radii follow the trial diameter as in D_Changed; other bottoms keep R at least D/2 and
          // leave r as it is.
          default: m_R = Math.Max(R_save, m_D / 2.0); break;
			  }

        eLocked = m_constant;
			  // GetV only computes under V_LOCKED, so the lock is switched for this call and
			  // restored right after.
			  m_constant = TContainerConstant.V_LOCKED;
			  v = GetV();	//Calculate volume for L
			  m_constant = eLocked;

        // A volume above the target, or a negative one, means the trial diameter is too large.
        if (v > m_V || v < 0.0)
        {
          d_high= m_D;
        }
        else
        {
          d_low = m_D;
        }
		  }while (v != v_last && Math.Abs(v-m_V) > PRECISION);
		  // The result lives in m_D, m_R and m_r; the return value is always true.
		  return true;
	  }

	  //rv_ComputeCharacteristicFill
	  internal void computeCharacteristicFill()
	  {
      // Sets 16 heights for the current type and fills column 1 with GetFilling at each; types
      // without a case keep their heights and only get new volumes.
      double rFraction = 0.0;
      double Hb = Get_Hb();
      TContainerType nType = getTypeFromAngle(m_nAngle);
		  for (int n = 0; n < NUM_LINE_DATA; n++)
		  {
			  switch (nType)
        {
              case TContainerType.TYPE_STEHEND: // cylindrical or spheric
                if (m_nBottom == TContainerBottom.BOTTOM_EBEN)//if_2
                {
                    // Flat bottom: fifteen equal steps from 0 to L, e.g. L = 7 gives steps of
                    // about 0.4667.
                    m_line[n, 0] = (m_L * n / 15.0);
                }
                else
                {
                    rFraction = (double)g_tableA[n] / 100000.0;
                    m_line[n, 0] = rFraction * Hb;
                    if (n >= 8)//if_3
                    {
                        // The first eight points lie within the lower dish height, and the last
                        // eight are shifted by L - Hb into the upper dish, so no point falls
                        // inside the cylinder.
                        m_line[n, 0] += (m_L - Hb);
                    }
                }
                break;
              case TContainerType.TYPE_LIEGEND: // horizontal
                rFraction = (double)g_tableC[n] / 100000.0;
                m_line[n, 0] = rFraction * m_D;
                break;
              case TContainerType.TYPE_KUGEL: // cylindrical or spheric
                rFraction = (double)g_tableF[n] / 100000.0;
                m_line[n, 0] = rFraction * m_D;
                break;
        }//switch_1
			  m_line[n, 1] = GetFilling(m_line[n, 0]);
		  }
	  }

	  //rv_ComputeCharacteristicFlow
	  internal void ComputeCharacteristicFlow(double a_rQ, double a_rDP, double a_rSneakValue)
	  {
      // Point 0 is the origin, points 1 to 3 depend on the sneak value, and points 4 to 15 take
      // these quotients as x with y = sqrt(x)·flowFactor.
      double[] flowQuotients = new double[16] { 0.0, 0.008, 0.0148751, 0.02543629, 0.04080955, 0.0622721, 0.0912506, 0.1293206, 0.1782097,
                                                0.239795, 0.3161053, 0.4093183, 0.5217635, 0.6559155, 0.814402, 1.0 };
		  // Every y value scales with this factor; an a_rDP of zero makes it infinite or NaN.
		  double flowFactor = a_rQ * CFactor.g / (100.0 * a_rDP);
		  double sneak;

      m_line[0, 0] = 0.0;
      m_line[0, 1] = 0.0;
      // The sneak value comes in percent: 5 becomes 0.05, so point 2 is (0.0025, 0.05·flowFactor),
      // again y = sqrt(x)·flowFactor.
      sneak = a_rSneakValue / 100.0;
      m_line[1, 0] = sneak * sneak - ((sneak - 0.0001) / 17.725);
      m_line[1, 1] = 0.0001 * flowFactor;
      m_line[2, 0] = sneak * sneak;
      m_line[2, 1] = sneak * flowFactor;
      // With a = sqrt(flowQuotients[4]) and s = sneak, (a² - s²)²/(a - s)² equals (a + s)², so x =
      // ((a + s)/2)² and point 3 lies halfway between points 2 and 4 in root terms; s = 0.05, a ≈
      // 0.2020 gives x ≈ 0.0159.
      m_line[3, 0] = 0.25 * (flowQuotients[4] - m_line[2, 0]) * (flowQuotients[4] - m_line[2, 0])
                / ((Math.Sqrt(flowQuotients[4]) - Math.Sqrt(m_line[2, 0])) * (Math.Sqrt(flowQuotients[4]) - Math.Sqrt(m_line[2, 0])));
      m_line[3, 1] = Math.Sqrt(m_line[3, 0]) * flowFactor;
      for (int n = 4; n < NUM_LINE_DATA; n++)
      {
			  m_line[n, 0] = flowQuotients[n];
			  m_line[n, 1] = Math.Sqrt(flowQuotients[n]) * flowFactor;
      }
	  }

	  //rv_ExtractData
	  internal virtual void extractData(IList<ITreeItem> a_params, ref int a_nOffset)
	  {
		  // Reads 15 scalar slots, skipping the fifth, then 16 height/volume pairs, then skips
		  // three trailing slots, moving a_nOffset by 50 in all; updateData writes the same
		  // layout.
		  m_nType = (TContainerType)a_params[a_nOffset].intValue;
		  ++a_nOffset;
		  m_nBottom = (TContainerBottom)a_params[a_nOffset].intValue;
		  ++a_nOffset;
		  m_D = a_params[a_nOffset].doubleValue;
		  ++a_nOffset;
		  m_L = a_params[a_nOffset].doubleValue;
		  ++a_nOffset;
		  // updateData writes GetH() into this slot, so it is never read back.
		  ++a_nOffset;  // data[5] wird nicht benutzt
      m_V = a_params[a_nOffset].doubleValue;
		  ++a_nOffset;
		  m_Hmark = a_params[a_nOffset].doubleValue;
		  ++a_nOffset;
		  m_Vmark = a_params[a_nOffset].doubleValue;
		  ++a_nOffset;
		  // This angle decides the type in all calculations; the m_nType read above is used only
		  // by Type_Changed.
		  m_nAngle = (TContainerAngle)(a_params[a_nOffset].intValue);
		  ++a_nOffset;
		  m_constant = (TContainerConstant)a_params[a_nOffset].intValue;
		  ++a_nOffset;
		  m_R = a_params[a_nOffset].doubleValue;
		  ++a_nOffset;
		  m_r = a_params[a_nOffset].doubleValue;
		  ++a_nOffset;
		  m_nlimitVolumeInPercent = a_params[a_nOffset].intValue;
		  ++a_nOffset;
      m_nChooseVolumeRate = (TContainerReferenceVolumeRate)a_params[a_nOffset].intValue;
		  ++a_nOffset;
      m_oldConstant = (TContainerConstant)(a_params[a_nOffset].intValue); //The WhichPart is not changed .
		  ++a_nOffset;

		  for ( int i = 0; i < NUM_LINE_DATA; ++i )
          {
			  m_line[i, 0] = a_params[a_nOffset].doubleValue;
			  ++a_nOffset;
			  m_line[i, 1] = a_params[a_nOffset].doubleValue;
			  ++a_nOffset;
		  }
		  ++a_nOffset;  // 16x2 Bit data wird nicht benutzt)
		  ++a_nOffset;  // source flag status not used
		  ++a_nOffset;  // source flag status not used
	  }

	  //rv_SetData
	  internal virtual void setData(TSetDataType a_Function, ref string a_strMessageCode) 
	  {
		  int nOldLimitVolume;

      // SET_DATAINPUT, SET_HS and unlisted values change nothing.
      switch (a_Function)
		  {
          case TSetDataType.SET_TYPE:
            Type_Changed();
            break;
			  case TSetDataType.SET_BOTTOM:
            Bottom_Changed();
            break;
			  case TSetDataType.SET_DIAMETER:
            D_Changed();
				  break;
			  case TSetDataType.SET_LENGTH:
            L_Changed();
				  break;
			  case TSetDataType.SET_V16:
            V_Changed();
				  break;
			  case TSetDataType.SET_ANGLE:
            A_Changed();
            break;
        case TSetDataType.SET_RATE:
            rateChanged();
				  break;
			  case TSetDataType.SET_RADIUSR:
				  R_Changed();
				  break;
			  case TSetDataType.SET_RADIUSr:
				  r_Changed();
				  break;
        case TSetDataType.SET_REFERENCE:
            // GetVolumeRate already returns a whole number, so adding 0.5 and casting keeps it for
            // non-negative percentages.
            m_nlimitVolumeInPercent = (int)(GetVolumeRate() + 0.5);
				  break;
			  case TSetDataType.SET_UPLOAD:
				  UpdateAll();
				  break;
			  case TSetDataType.SET_HMAX:
				  // The old limit lets checkVolumeRateMessage report a changed percentage.
				  nOldLimitVolume = m_nlimitVolumeInPercent;
				  Hmark_Changed();
				  checkVolumeRateMessage(nOldLimitVolume, ref a_strMessageCode);
				  break;
			  case TSetDataType.SET_VMAX:
				  nOldLimitVolume = m_nlimitVolumeInPercent;
				  Vmark_Changed();
				  checkVolumeRateMessage(nOldLimitVolume, ref a_strMessageCode);
				  break;
			  case TSetDataType.SET_CHARACTERISTIC:
				  characteristicChanged();
				  break;
			  case TSetDataType.SET_DATAINPUT:
			  case TSetDataType.SET_HS:
				  break;
		  }
	  }

    internal void checkVolumeRateMessage(int a_nValue, ref string a_strMessageCode)
    {
      // Both values are integers, so any difference passes this test; the code is only ever set
      // here, never cleared.
      if (Math.Abs(a_nValue - m_nlimitVolumeInPercent) > PRECISION)
        a_strMessageCode = "STR_MSG_5";
    }

	  //rv_ComputeCharacteristicDiff
	  internal void ComputeCharacteristicDiff()
	  {
		  for (int n = 0; n < NUM_LINE_DATA; ++n)
		  {
        // y rises in 15 equal steps from 0 to 1, and x is y·100/CFactor.g.
        m_line[n, 1] = n / 15.0;
        m_line[n, 0] = m_line[n, 1] * 100.0 / CFactor.g;
		  }
	  }

	  internal void characteristicChanged()
	  {
		  // The last characteristic volume becomes the container volume, matching GetV for
		  // TYPE_FROMCHARACTERISTIC.
		  V = m_line[15, 1];
	  }

	  //rv_UpdateData
	  internal virtual void updateData(IList<ITreeItem> a_params, ref int a_nOffset)
	  {
		  bool bCylindric;
		  TParameterFlags eSetFlags, eResetFlags;

		  // Each slot gets its value and then its flags: eSetFlags are ORed in and eResetFlags
		  // cleared, so each flag ends up set or cleared by the condition alone, not by its
		  // earlier state.
		  a_params[a_nOffset].intValue = (int)Type;
		  ++a_nOffset;

		  bCylindric = (Type == TContainerType.TYPE_STEHEND) || (Type == TContainerType.TYPE_LIEGEND);
          eSetFlags = (bCylindric) ? TParameterFlags.VISIBLE : TParameterFlags.None;
          eResetFlags = (bCylindric) ? TParameterFlags.None : TParameterFlags.VISIBLE;
		  a_params[a_nOffset].intValue = (int)m_nBottom;
		  a_params[a_nOffset].parameterFlags |= eSetFlags;
		  a_params[a_nOffset].parameterFlags &= ~eResetFlags;
		  ++a_nOffset;

		  // The diameter is modifiable only under D_LOCKED and visible for every type but
		  // TYPE_FROMCHARACTERISTIC; length and volume follow the same scheme with L_LOCKED and
		  // V_LOCKED.
		  bool bLocked = (m_constant == TContainerConstant.D_LOCKED);
		  eSetFlags = (bLocked) ? TParameterFlags.MODIFIABLE : TParameterFlags.None;
		  eResetFlags = (bLocked) ? TParameterFlags.None : TParameterFlags.MODIFIABLE;
		  bCylindric = (Type != TContainerType.TYPE_FROMCHARACTERISTIC);
		  eSetFlags |= (bCylindric) ? TParameterFlags.VISIBLE : TParameterFlags.None;
		  eResetFlags |= (bCylindric) ? TParameterFlags.None : TParameterFlags.VISIBLE;
		  a_params[a_nOffset].doubleValue = m_D;
		  a_params[a_nOffset].parameterFlags |= eSetFlags;
		  a_params[a_nOffset].parameterFlags &= ~eResetFlags;
		  ++a_nOffset;

		  bLocked = (m_constant == TContainerConstant.L_LOCKED);
		  eSetFlags = (bLocked) ? TParameterFlags.MODIFIABLE : TParameterFlags.None;
		  eResetFlags = (bLocked) ? TParameterFlags.None : TParameterFlags.MODIFIABLE;
		  bCylindric = (Type == TContainerType.TYPE_STEHEND) || (Type == TContainerType.TYPE_LIEGEND);
		  eSetFlags |= (bCylindric) ? TParameterFlags.VISIBLE : TParameterFlags.None;
		  eResetFlags |= (bCylindric) ? TParameterFlags.None : TParameterFlags.VISIBLE;
		  a_params[a_nOffset].doubleValue = m_L;
		  a_params[a_nOffset].parameterFlags |= eSetFlags;
		  a_params[a_nOffset].parameterFlags &= ~eResetFlags;
		  ++a_nOffset;

      // The slot extractData skips; its flags are left untouched.
      a_params[a_nOffset].doubleValue = GetH();		//PEGELHOEHE fixed user can not edit.
		  ++a_nOffset;

		  bLocked = (m_constant == TContainerConstant.V_LOCKED);
		  eSetFlags = (bLocked) ? TParameterFlags.MODIFIABLE : TParameterFlags.None;
		  eResetFlags = (bLocked) ? TParameterFlags.None : TParameterFlags.MODIFIABLE;
		  a_params[a_nOffset].doubleValue = m_V;
		  a_params[a_nOffset].parameterFlags |= eSetFlags;
		  a_params[a_nOffset].parameterFlags &= ~eResetFlags;
		  ++a_nOffset;

		  // A negative mark height is read-only, and one above GetH() is system-marked; when
		  // neither holds, MODIFIABLE is cleared below.
		  eSetFlags = (m_Hmark < 0.0) ? TParameterFlags.FlagReadOnly : TParameterFlags.None;
		  eResetFlags = (m_Hmark < 0.0) ? TParameterFlags.None : TParameterFlags.FlagReadOnly;
		  eSetFlags |= (m_Hmark > GetH()) ? TParameterFlags.SYSTEM_MARKED : TParameterFlags.None;
		  eResetFlags |= (m_Hmark > GetH()) ? TParameterFlags.None : TParameterFlags.SYSTEM_MARKED;
		  a_params[a_nOffset].doubleValue = m_Hmark;
		  a_params[a_nOffset].parameterFlags |= eSetFlags;
		  a_params[a_nOffset].parameterFlags &= ~eResetFlags;

		  if ((a_params[a_nOffset].parameterFlags & TParameterFlags.FlagReadOnly) == TParameterFlags.None && (a_params[a_nOffset].parameterFlags & TParameterFlags.SYSTEM_MARKED) == TParameterFlags.None)    // READONLY
		  {
			  a_params[a_nOffset].parameterFlags = a_params[a_nOffset].parameterFlags & (~TParameterFlags.MODIFIABLE);
		  }
		  ++a_nOffset;

		  eSetFlags = (m_Vmark < 0.0) ? TParameterFlags.FlagReadOnly : TParameterFlags.None;
		  eResetFlags = (m_Vmark < 0.0) ? TParameterFlags.None : TParameterFlags.FlagReadOnly;
		  // The mark volume is system-marked when it exceeds the container volume.
		  eSetFlags |= (m_Vmark > m_V) ? TParameterFlags.SYSTEM_MARKED : TParameterFlags.None;
		  eResetFlags |= (m_Vmark > m_V) ? TParameterFlags.None : TParameterFlags.SYSTEM_MARKED;
		  a_params[a_nOffset].doubleValue = m_Vmark;
		  a_params[a_nOffset].parameterFlags |= eSetFlags;
		  a_params[a_nOffset].parameterFlags &= ~eResetFlags;
		  ++a_nOffset;

		  a_params[a_nOffset].doubleValue = Angle;         //Original C Code not changed
		  a_params[a_nOffset].parameterFlags &= ~TParameterFlags.MODIFIABLE;
		  ++a_nOffset;

		  bCylindric = (Type == TContainerType.TYPE_STEHEND) || (Type == TContainerType.TYPE_LIEGEND);
		  eSetFlags = (bCylindric) ? TParameterFlags.VISIBLE : TParameterFlags.None;
		  eResetFlags = (bCylindric) ? TParameterFlags.None : TParameterFlags.VISIBLE;
      a_params[a_nOffset].intValue = (int)m_constant;
		  a_params[a_nOffset].parameterFlags |= eSetFlags;
		  a_params[a_nOffset].parameterFlags &= ~eResetFlags;
		  ++a_nOffset;

		  // R is shown for TYPE_STEHEND or TYPE_LIEGEND with BOTTOM_R or BOTTOM_R_r, and r only
		  // with BOTTOM_R_r.
		  bCylindric = ((Type == TContainerType.TYPE_STEHEND) || (Type == TContainerType.TYPE_LIEGEND)) && ((m_nBottom == TContainerBottom.BOTTOM_R) || (m_nBottom == TContainerBottom.BOTTOM_R_r));
		  eSetFlags = (bCylindric) ? TParameterFlags.VISIBLE : TParameterFlags.None;
		  eResetFlags = (bCylindric) ? TParameterFlags.None : TParameterFlags.VISIBLE;
		  a_params[a_nOffset].doubleValue = m_R;
		  a_params[a_nOffset].parameterFlags |= eSetFlags;
		  a_params[a_nOffset].parameterFlags &= ~eResetFlags;
		  ++a_nOffset;

		  bCylindric = ((Type == TContainerType.TYPE_STEHEND) || (Type == TContainerType.TYPE_LIEGEND)) && (m_nBottom == TContainerBottom.BOTTOM_R_r);
		  eSetFlags = (bCylindric) ? TParameterFlags.VISIBLE : TParameterFlags.None;
		  eResetFlags = (bCylindric) ? TParameterFlags.None : TParameterFlags.VISIBLE;
		  a_params[a_nOffset].doubleValue = m_r;
		  a_params[a_nOffset].parameterFlags |= eSetFlags;
		  a_params[a_nOffset].parameterFlags &= ~eResetFlags;
		  ++a_nOffset;

		  a_params[a_nOffset].doubleValue = (double)(m_nlimitVolumeInPercent);
		  ++a_nOffset;
		  a_params[a_nOffset].intValue = (int)m_nChooseVolumeRate;
		  ++a_nOffset;
		  a_params[a_nOffset].intValue = (int)m_oldConstant;
		  ++a_nOffset;
      bool bValueChanged = false;
		  // Records whether any characteristic write raised parameterValueChangedEvent; it is
		  // attached only around each pair of writes, so only these assignments count.
		  TParameterValueChangedDelegate delegateChangedParameter = new TParameterValueChangedDelegate((sender, e) => bValueChanged = true);

		  for (int n = 0; n < NUM_LINE_DATA; n++)
		  {
			  ((ITV4Parameter)a_params[a_nOffset + n * 2]).parameterValueChangedEvent += delegateChangedParameter;
			  ((ITV4Parameter)a_params[a_nOffset + n * 2 + 1]).parameterValueChangedEvent += delegateChangedParameter;
			  a_params[a_nOffset + n * 2].doubleValue = m_line[n, 0];
			  a_params[a_nOffset + n * 2 + 1].doubleValue = m_line[n, 1];
			  ((ITV4Parameter)a_params[a_nOffset + n * 2]).parameterValueChangedEvent -= delegateChangedParameter;
			  ((ITV4Parameter)a_params[a_nOffset + n * 2 + 1]).parameterValueChangedEvent -= delegateChangedParameter;
		  }

		  // Only when some value changed do all 32 parameters get their source from the current
		  // action.
		  if (bValueChanged)
		  {
			  for (int n = 0; n < NUM_LINE_DATA; n++)
			  {
				  ((ITV4Parameter)a_params[a_nOffset + n * 2]).setParameterSourceAccordingToCurrentAction();
				  ((ITV4Parameter)a_params[a_nOffset + n * 2 + 1]).setParameterSourceAccordingToCurrentAction();
			  }
		  }

		  a_nOffset += NUM_LINE_DATA*2;

      // The first trailing slot is modifiable only for TYPE_FROMCHARACTERISTIC; the next two are
      // raised to at least the last characteristic height and volume, never lowered.
      if (Type == TContainerType.TYPE_FROMCHARACTERISTIC)
      {
        a_params[a_nOffset].parameterFlags |= TParameterFlags.MODIFIABLE;
      }
      else
      {
        a_params[a_nOffset].parameterFlags &= ~TParameterFlags.MODIFIABLE;
      }
      a_nOffset++;

      if(a_params[a_nOffset].doubleValue < m_line[15, 0])
      {
        a_params[a_nOffset].doubleValue = m_line[15, 0];
      }
      a_nOffset++;
      if (a_params[a_nOffset].doubleValue < m_line[15, 1])
      {
        a_params[a_nOffset].doubleValue = m_line[15, 1];
      }
      a_nOffset++;
	}

    /// <summary>
    /// BOTTOM_KORB with D = 2 and L = 7; R and r equal what D_Changed derives, and GetV reproduces
    /// V = 20.925 for these sizes. Marks and limit percentage keep their values.
    /// </summary>
    internal void setDefault(TContainerAngle a_nAngle, TContainerReferenceVolumeRate a_nReferenceVolumeRate)
    {
        m_nAngle = a_nAngle;
        m_nBottom = TContainerBottom.BOTTOM_KORB;
        m_D = 2.0;
        m_L = 7.0;
        m_V = 20.925;
        m_constant = TContainerConstant.V_LOCKED;
        m_R = 1.6;
        m_r = 0.308;
        m_nChooseVolumeRate = a_nReferenceVolumeRate;
        m_oldConstant = TContainerConstant.V_LOCKED;
    }

    //rv_Type_Changed
    void Type_Changed()
    {
      // Switching to TYPE_KUGEL saves the lock and forces L_LOCKED; any other type restores the
      // saved lock.
      if(m_nType == TContainerType.TYPE_KUGEL)//If_1
      {
        m_oldConstant = m_constant;
        m_constant = TContainerConstant.L_LOCKED;
      }
      else
      {
        m_constant = m_oldConstant;
      }
      m_nAngle = getAngleFromType(m_nType);
      // A saved D_LOCKED searches diameter and radii to match the current volume; otherwise
      // V_LOCKED is forced for one GetV call to recompute the volume.
      if (m_oldConstant == TContainerConstant.D_LOCKED)//IF_2
      {
        Approximate_D_R_r();
      }
      else
      {
        TContainerConstant eLocked = m_constant;
        m_constant = TContainerConstant.V_LOCKED;

        m_V = GetV();										  // recalculate Volumen

        m_constant = eLocked;
      }
    }

    //rv_Bottom_Changed
    void Bottom_Changed()
    {
      // Under V_LOCKED the radii follow the current diameter; under the other locks diameter and
      // radii are searched so that the volume stays.
      if (m_constant == TContainerConstant.V_LOCKED)
      {
        switch (m_nBottom)
        {
          case TContainerBottom.BOTTOM_EBEN: //if_1
            m_R = 0.0;
            m_r = 0.0;
            break;
          case TContainerBottom.BOTTOM_KLOE: //Zweite
            m_R = m_D;
            m_r = 0.1 * m_D;
            break;
          case TContainerBottom.BOTTOM_KORB: //III
            m_R = 0.8 * m_D;
            m_r = 0.154 * m_D;
            break;
          case TContainerBottom.BOTTOM_R: //IV
            m_R = Math.Max(m_R, m_D / 2.0);
            m_r = 0.0;
            break;
          default: m_R = Math.Max(m_R, m_D / 2.0);
            break;
        }
      }
      else
      {
        Approximate_D_R_r();
      }
      // GetL recomputes only under L_LOCKED; the volume is then recomputed from the final sizes.
      m_L = GetL();
      TContainerConstant eLocked = m_constant;
      m_constant = TContainerConstant.V_LOCKED;
      m_V = GetV();
      m_constant = eLocked;
    }

    //rv_D_Changed
    void D_Changed()
    {
      // D = 2 with BOTTOM_KORB gives R = 1.6 and r = 0.308; other bottoms only raise R to at least
      // D/2.
      switch (m_nBottom)
      {
        case TContainerBottom.BOTTOM_KLOE: m_R = m_D; m_r = 0.1 * m_D; break;
        case TContainerBottom.BOTTOM_KORB: m_R = 0.8 * m_D; m_r = 0.154 * m_D; break;
        default: m_R = Math.Max(m_R, m_D / 2.0); break;
      }
      // Length and volume are recomputed only when their lock asks for it.
      m_L = GetL();
      m_V = GetV();
    }

    //rv_L_Changed
    void L_Changed()
    {
      // Fixed-point loop: GetD uses Hb from the previous radii, D_Changed updates them for the new
      // d, and this repeats until d moves by no more than PRECISION. Under L_LOCKED or V_LOCKED
      // GetD returns m_D, so one pass ends it.
      double d = m_D;
      do //do_1
      {
        d = m_D;
        m_D = GetD();
        D_Changed();
      }while (d != m_D && Math.Abs(d - m_D) > PRECISION);
    }

    //rv_V_Changed
    internal void V_Changed()
    {
      // The same loop as L_Changed, run after a volume edit.
      double d = m_D;
      do//do_1
      {		// may be vessel is empty
        d = m_D;
        m_D = GetD();
        D_Changed();
      }while (d != m_D && Math.Abs(d - m_D) > PRECISION);
    }

    //rv_A_Changed
    void A_Changed()
    {
      // Recomputes everything for the new angle, then the mark height from the kept mark volume.
      UpdateAll();
      Vmark_Changed();
    }

    /// <summary>
    /// Any angle not matched here counts as TYPE_SCHRAEG.
    /// </summary>
    TContainerType getTypeFromAngle(TContainerAngle a_nAngle)
    {
      if (a_nAngle == TContainerAngle.ANGLE_KUGEL) return TContainerType.TYPE_KUGEL;
      else if (a_nAngle == TContainerAngle.ANGLE_STEHEND) return TContainerType.TYPE_STEHEND;
      else if (a_nAngle == TContainerAngle.ANGLE_LIEGEND) return TContainerType.TYPE_LIEGEND;
      else if (a_nAngle == TContainerAngle.ANGLE_FROMCHARACTERISTIC) return TContainerType.TYPE_FROMCHARACTERISTIC;
      else return TContainerType.TYPE_SCHRAEG;
    }

    //rv_R_Changed
    void R_Changed()
    {
      // R below half the diameter is raised to D/2 before the bottom logic runs.
      m_R = Math.Max(m_R, m_D / 2.0);
      Bottom_Changed();
    }

    //rv_r_Changed
    void r_Changed()
    {
      Bottom_Changed();
    }

    //rv_Hmark_Changed
    void Hmark_Changed()
    {
      // The mark volume follows the mark height, then the percentage follows the mark volume.
      m_Vmark = GetFilling(m_Hmark);
      m_nlimitVolumeInPercent = GetVolumeRate();
    }

    //rv_Vmark_Changed
    void Vmark_Changed()
    {
      m_Hmark = GetFillingHeight(m_Vmark);
      m_nlimitVolumeInPercent = GetVolumeRate();
    }

    //rv_GetRate
    internal int GetVolumeRate()
    {
      // Truncated after adding 0.01: 10.4625 of 20.925 gives 50, and a computed 49.995 also
      // becomes 50. A zero volume keeps the current percentage.
      if (m_V == 0.0)
        return m_nlimitVolumeInPercent;
      else
        return (int)(m_Vmark * 100.0 / m_V + 0.01);
    }

    //rv_rateChanged
    internal void rateChanged()
    {
      // E.g. 50 % of 20.925 gives 10.4625, from which Vmark_Changed finds the mark height.
      m_Vmark = m_nlimitVolumeInPercent * m_V / 100.0;
      Vmark_Changed();
    }

    //rv_UpdateAll
    internal void UpdateAll()
    {
      // Type_Changed sets the lock and angle that Bottom_Changed reads, and rateChanged runs last
      // so the marks use the final volume.
      Type_Changed();
      if (!(isTypeFromCharacteristic()))
      {
        Bottom_Changed();
      }
      rateChanged();
    }

    //rv_IsMCN
    internal bool IsMCN()
    {
      return (m_nChooseVolumeRate == TContainerReferenceVolumeRate.VOLUME_RATE_MCN);
    }

    //rv_GetHRef(Produce Hreference from flow factor)
    internal double get_hRef(double sFactor)
    {
      // Scales linearly: the full level height for VOLUME_RATE_MCN, otherwise the mark height.
      double lFillHeight = IsMCN() ? GetH() : m_Hmark;
       lFillHeight *= sFactor;
      return lFillHeight;
    }

    //rv_GetVRef(Fill the Vreference from the flow factor created.)
    internal double get_vRef(double sFactor)
    {
      // Scales with the cube of the factor, so 0.5 gives one eighth of the full volume
      // (VOLUME_RATE_MCN) or of the mark volume.
      var lFillVolume = IsMCN() ? m_V : m_Vmark;
      return lFillVolume * (sFactor * sFactor * sFactor);
    }

    /// <summary>
    /// Both type checks read m_nAngle, not m_nType.
    /// </summary>
    internal bool isTypeKugel()
    {
        return m_nAngle == TContainerAngle.ANGLE_KUGEL;
    }

    internal bool isTypeFromCharacteristic()
    {
        return m_nAngle == TContainerAngle.ANGLE_FROMCHARACTERISTIC;
    }
  }
}
