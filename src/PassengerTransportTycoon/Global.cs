/*
 * Derives the game's economy numbers from stored facility and building levels (GameDataManager)
 * and their config rows (GameConfigManager): upgrade costs, prices, seat and queue sizes, service
 * intervals and per-second earnings. It also formats times and amounts as text. Facility id 0 is
 * the park: its three levels drive park capacity and the car and visitor rates, and those rates
 * rise while a propaganda boost has time left. FacilityEarnPerS combines FacilityPrice,
 * FacilitySeat and FacilityInterval, and GetOfflineMoney sums it over unlocked facilities. Every
 * method reads live singleton state, so results change as soon as levels change.
 */
using System;
using System.Linq;
using System.Numerics;
using Core.Utilities;
using PassengerTransportTycoon.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace PassengerTransportTycoon
{
    internal static class Global
    {
        /// <summary>
        /// Park capacity is five spaces per level_1 of facility 0, so level 3 gives 15.
        /// </summary>
        public static int ParkCout()
        {
            return SingletonBase<GameDataManager>.instance.GetFacilityById(0).level_1 * 5;
        }

        /// <summary>
        /// Cars per minute are 3 plus 2 per level_2, so level 2 gives 7. An active propaganda
        /// multiplies this by 1 + add, so an add of 0.5 makes it 10.5.
        /// </summary>
        public static float CarPerMinute()
        {
            float value = SingletonBase<GameDataManager>.instance.GetFacilityById(0).level_2 * 2f + 3;

            if (SingletonBase<GameDataManager>.instance.Domain.propaganda.timeLeft > 0)
            {
                PropagandaData pData =
                    SingletonBase<GameConfigManager>.instance.GetPropagandaById(
                        SingletonBase<GameDataManager>.instance.Domain.propaganda.id);
                value *= 1 + pData.add;
            }

            return value;
        }

        /// <summary>
        /// Visitors per minute follow the same scheme with 3 per level_3, so level 2 gives 9.
        /// </summary>
        public static float PersonPerMinute()
        {
            float value = SingletonBase<GameDataManager>.instance.GetFacilityById(0).level_3 * 3 + 3;

            if (SingletonBase<GameDataManager>.instance.Domain.propaganda.timeLeft > 0)
            {
                PropagandaData pData =
                    SingletonBase<GameConfigManager>.instance.GetPropagandaById(
                        SingletonBase<GameDataManager>.instance.Domain.propaganda.id);
                value *= 1 + pData.add;
            }

            return value;
        }

        //公园容车量升级费用
        public static BigInteger ParkCountUpCost()
        {
            // Dividing by five recovers level_1. At level 1 the inner exponent is 1 × 0 − 1 = −1,
            // so the value is 500 × 100 / 1.95, about 25641.
            int lv = ParkCout() / 5;
            double value = 500 * Math.Pow(1.95, Math.Pow(1.026, lv - 1) * Math.Pow(lv - 1, 0.92) - 1) * 100;
            BigInteger num = new BigInteger(value);
            // The BigInteger constructor truncates the double, then the cost is rounded up to a
            // multiple of 500. For 25641 the remainder is 141, giving 52 × 500 = 26000; exact
            // multiples stay as they are.
            if (num % 500 > 0)
            {
                num = (num / 500 + 1) * 500;
            }
            else
            {
                num = num / 500 * 500;
            }

            return num;
        }

        //公园车辆刷新速度升级费用
        public static BigInteger ParkCarUpCost()
        {
            int lv = SingletonBase<GameDataManager>.instance.GetFacilityById(0).level_2;
            // Cost grows by 1.55 per level. Level 4 gives 200 × 3.723875 × 100 = 74477.5, which is
            // truncated to 74477 and rounded up below to 74500.
            double value = 200 * Math.Pow(1.55, lv - 1) * 100;
            BigInteger num = new BigInteger(value);
            if (num % 50 > 0)
            {
                num = (num / 50 + 1) * 50;
            }
            else
            {
                num = num / 50 * 50;
            }

            return num;
        }

        //公园人流量升级费用
        public static BigInteger ParkPersonUpCost()
        {
            int lv = SingletonBase<GameDataManager>.instance.GetFacilityById(0).level_3;
            // Level 1 gives 1000 × 100 / 2.05, about 48780, which the step below rounds up to
            // 49000.
            double value = 1000 * Math.Pow(2.05, Math.Pow(1.011, lv - 1) * Math.Pow(lv - 1, 0.941) - 1) * 100;
            BigInteger num = new BigInteger(value);
            if (num % 500 > 0)
            {
                num = (num / 500 + 1) * 500;
            }
            else
            {
                num = num / 500 * 500;
            }

            return num;
        }

        public static BigInteger FacilityQueueUpCost(int _id)
        {
            // The cost scales with the facility's position in the config list. listIdx is its
            // index there and stays 0 when no entry matches.
            int listIdx = 0;
            for (int j = 0; j < SingletonBase<GameConfigManager>.instance.Config.FacilityConfig.Count(); j++)
            {
                if (SingletonBase<GameConfigManager>.instance.Config.FacilityConfig[j].id == _id)
                {
                    listIdx = j;
                    break;
                }
            }

            var domain = SingletonBase<GameDataManager>.instance.GetFacilityById(_id);
            var cfg = SingletonBase<GameConfigManager>.instance.GetFacilityById(_id);
            // (level_3 − 1) / 3 is integer division, so the exponent rises once every three
            // levels. With value3[0] 1000, listIdx 1 and level_3 7 the cost is 1000 × 3² = 9000,
            // rounded up to the next multiple of 5000, which is 10000.
            return new BigInteger((Math.Ceiling(cfg.value3[0] * Math.Pow(listIdx + 2, (domain.level_3 - 1) / 3) / 5000) *
                                   5000));
        }

        public static BigInteger FacilitySeatUpCost(int _id)
        {
            int listIdx = 0;
            for (int j = 0; j < SingletonBase<GameConfigManager>.instance.Config.FacilityConfig.Count(); j++)
            {
                if (SingletonBase<GameConfigManager>.instance.Config.FacilityConfig[j].id == _id)
                {
                    listIdx = j;
                    break;
                }
            }

            var domain = SingletonBase<GameDataManager>.instance.GetFacilityById(_id);
            var cfg = SingletonBase<GameConfigManager>.instance.GetFacilityById(_id);
            // Here the base is listIdx + 0.25 and the exponent rises every level, so the first
            // listed facility gets cheaper per level. With value2[0] 40000, listIdx 1 and level_2
            // 3 the cost is 40000 × 1.5625 = 62500, rounded up to 70000.
            return new BigInteger((Math.Ceiling(cfg.value2[0] * Math.Pow(listIdx + 0.25, (domain.level_2 - 1))/10000)*10000));
        }

        public static BigInteger FacilityLvUpCost(int _id)
        {
            var domain = SingletonBase<GameDataManager>.instance.GetFacilityById(_id);
            var cfg = SingletonBase<GameConfigManager>.instance.GetFacilityById(_id);
            var maxLv = SingletonBase<GameDataManager>.instance.GetFacilityCurrentChildIdById(_id).maxLv;
            // A maxLv of −1 on the current child makes the cost −1, and callers get that instead
            // of a price.
            if (maxLv == -1)
            {
                return -1;
            }

            // Otherwise the cost grows 2% per level_1 and is truncated: a base of 100 at level 11
            // gives 121.899, so 121.
            return new BigInteger((cfg.value1[0] * Math.Pow(1.02, (domain.level_1 - 1))
                                   ));
        }

        public static float FacilityInterval(int _id)
        {
            //Interval＝B-(C*D)
            var cfg = SingletonBase<GameConfigManager>.instance.GetFacilityById(_id);
            var domain = SingletonBase<GameDataManager>.instance.GetFacilityById(_id);
            // With value3[1] 10 and value3[2] 0.5, level 21 gives 0, which the floor below turns
            // into 1 second. Positive results under 1 pass through unchanged.
            float intervval = cfg.value3[1] - cfg.value3[2] * (domain.level_3 - 1);
            if (intervval <= 0)
            {
                intervval = 1;
            }

            return intervval;
        }

        public static int FacilityQueueNum(int _id)
        {
            var domain = SingletonBase<GameDataManager>.instance.GetFacilityById(_id);
            // Station queues grow by value2[2] + 1 per level_2, with each term truncated:
            // value2[1] 4 and value2[2] 2 at level 3 give 4 + 3 × 2 = 10. Other facilities hold 5
            // + level_2.
            if (isStation(_id))
            {
                var cfg = SingletonBase<GameConfigManager>.instance.GetFacilityById(_id);

                return (int) cfg.value2[1] + (int) (cfg.value2[2] + 1) * (domain.level_2 - 1);
            }

            return 5 + domain.level_2;
        }

        public static float FacilitySeatPerS(int _id)
        {
            // Id 0, the park, has no seats or earnings, so both rate methods report zero for it.
            if (_id == 0)
            {
                return 0;
            }

            return FacilitySeat(_id) / FacilityInterval(_id);
        }

        public static int FacilitySeat(int _id)
        {
            var cfg = SingletonBase<GameConfigManager>.instance.GetFacilityById(_id);
            var domain = SingletonBase<GameDataManager>.instance.GetFacilityById(_id);
            // Seats grow by one step less per level than the station queue size: value2[1] 4 and
            // value2[2] 2 at level 3 give 8 seats.
            return (int) cfg.value2[1] + (int) cfg.value2[2] * (domain.level_2 - 1);
        }

        public static BigInteger FacilityEarnPerS(int _id)
        {
            if (_id == 0)
            {
                return 0;
            }

            BigInteger result = 0;
            // A station earns its price for every seat, while other facilities earn one price per
            // cycle.
            if (isStation(_id))
            {
                result = FacilityPrice(_id) * FacilitySeat(_id);
            }
            else
            {
                result = FacilityPrice(_id);
            }



            // Large totals stay in BigInteger: they are divided by the interval in milliseconds
            // and multiplied back by 1000, so 5,000,000,000 over 2.5 s gives 2,000,000,000.
            // Smaller totals go through double and are truncated, so 100 over 3 s gives 33.
            if (result > int.MaxValue)
            {
                float intervval = FacilityInterval(_id);
                if (intervval <= 0)
                {
                    intervval = 1;
                }

                result = result / (int) (intervval * 1000);
                result = result * 1000;
            }
            else
            {
                float intervval = FacilityInterval(_id);
                if (intervval <= 0)
                {
                    intervval = 1;
                }

                result = new BigInteger((double) result / intervval);
            }

            return result;
        }

        //当前设施价格
        public static BigInteger FacilityPrice(int _id)
        {
            var cfg = SingletonBase<GameConfigManager>.instance.GetFacilityById(_id);
            var domain = SingletonBase<GameDataManager>.instance.GetFacilityById(_id);
            //euationF1=B+C*D
            double euationF1 = cfg.value1[1] + cfg.value1[2] * (domain.level_1 - 1);
            //euationF2
            float euationF2 = 1;
            // The loop multiplies in each child's bonus until it reaches the first child whose
            // minLv is above level_1. Any later child is skipped even if its minLv is lower. With
            // bonuses 0.5 at minLv 1 and 1 at minLv 5, level 5 gives 18 × 1.5 × 2 = 54.
            for (var i = 0; i < cfg.children.Length; i++)
            {
                FacilityChild cfgChild = cfg.children[i];
                if (domain.level_1 < cfgChild.minLv)
                {
                    break;
                }

                euationF2 = euationF2 * (1 + cfgChild.add);
            }

            euationF1 = euationF1 * euationF2;
            return new BigInteger(euationF1);
        }

        public static BigInteger GetOfflineMoney(long second)
        {
            BigInteger value = 0;
            // Current levels and per-second earnings apply to the whole span. Locked facilities
            // add nothing, and zero seconds yields zero.
            for (int i = 0; i < SingletonBase<GameDataManager>.instance.Domain.facilities.Length; i++)
            {
                FacilityDomain facilityDomain = SingletonBase<GameDataManager>.instance.Domain.facilities[i];
                if (!facilityDomain.isLock)
                {
                    value += FacilityEarnPerS(facilityDomain.id);
                }
            }

            value = value * second;
            return value;
        }

        public static BigInteger BuildingPrice(int id)
        {
            var buildingDomain = SingletonBase<GameDataManager>.instance.GetBuildingDomainById(id);
            // The cost depends on how many child levels the building has and on their sum. Two
            // children at levels 1 and 15 give 5^1.55 (about 12.12) times 16^0.25 = 2, which is
            // ceiled to 25 and scaled to 2500. An empty list sums to 0 and costs 0.
            int buildingTypeMath = buildingDomain.childrenlevels.Count;
            int buildingLvMath = 0;
            foreach (int value in buildingDomain.childrenlevels)
            {
                buildingLvMath += value;
            }

            double threeClassCost =
                Math.Pow(5, buildingTypeMath / 2f + 0.55) *
                Math.Pow(buildingLvMath, 0.25);
            threeClassCost = Math.Ceiling(threeClassCost);
            return new BigInteger(threeClassCost * 100);
        }

        public static BigInteger BuildingLvUpCost(int id, int idx)
        {
            var buildingLv = SingletonBase<GameDataManager>.instance.GetBuildingLvById(id, idx);

            // Math.Round here rounds halves to even. Level 3 at idx 2 gives round(20 × 1.7424) =
            // 35, and 35 × 2.1025 × 100 = 7358.75 truncates to 7358.
            return new BigInteger((Math.Round(20 * Math.Pow(1.32, buildingLv - 1)) * Math.Pow(1.45, idx)) * 100);
        }

        public static int BuildingQueueNum(int lv)
        {
            // One queue place is added every five levels: levels 1–5 give 5, levels 6–10 give 6,
            // and level 11 gives 7.
            return 5 + Mathf.FloorToInt((lv - 1) / 5f);
        }


        public static float BuildingServiceSpeed(int lv)
        {
            // The speed starts at 10 and adds 0.4 per level, rounded to two decimals to drop
            // floating error, so level 6 gives 12.
            return (float) Math.Round(10 + (lv - 1) * 0.4, 2, MidpointRounding.AwayFromZero);
        }

        public static string TimeFormat(long second)
        {
            string value = "";
            // Convert.ToInt32 throws on values beyond int range; whole days count as 24 hours each.
            TimeSpan t = new TimeSpan(0, 0, Convert.ToInt32(second));
            // 3725 s becomes 1小时2分钟5秒 (hours, minutes, seconds). Zero parts are left out, so 3600
            // s gives just the hour and 0 s gives an empty string.
            if (t.TotalHours >= 1)
            {
                value = (int) t.TotalHours + "小时";
            }

            if (t.Minutes > 0)
            {
                value = value + t.Minutes + "分钟";
            }

            if (t.Seconds > 0)
            {
                value = value + t.Seconds + "秒";
            }

            return value;
        }

        public static string TimeFormatNoWord(long second)
        {
            string value = "";
            TimeSpan t = new TimeSpan(0, 0, Convert.ToInt32(second));

            // With hours (days counted in them) shows HH:MM:SS, otherwise MM:SS, and zero yields 00:00.
            if (t.TotalHours >= 1)
            {
                // D2 pads each part to two digits: 3725 s gives 01:02:05, 125 s gives 02:05 and 7
                // s gives 00:07.
                value = string.Format("{0:D2}", (int) t.TotalHours) + ":";
                value = value + string.Format("{0:D2}", t.Minutes) + ":";
                value = value + string.Format("{0:D2}", t.Seconds);
            }
            else if (t.Minutes > 0)
            {
                value = string.Format("{0:D2}", t.Minutes) + ":";
                value = value + string.Format("{0:D2}", t.Seconds);
            }
            else if (t.Seconds > 0)
            {
                value = string.Format("{0:D2}", 0) + ":";
                value = value + string.Format("{0:D2}", t.Seconds);
            }
            else
            {
                value = string.Format("{0:D2}", 0) + ":";
                value = value + string.Format("{0:D2}", 0);
            }

            return value;
        }

        public static string TimeFormatColor(long second, string colorHex)
        {
            string value = "";
            TimeSpan t = new TimeSpan(0, 0, Convert.ToInt32(second));
            // The parts match TimeFormat, but each number is wrapped in a rich-text color tag
            // while the unit word stays outside it. colorHex is inserted as given.
            string colorTagStart = "<color=" + colorHex + ">";
            if (t.TotalHours >= 1)
            {
                value = colorTagStart + (int) t.TotalHours + "</color>" + "小时";
            }

            if (t.Minutes > 0)
            {
                value = value + colorTagStart + t.Minutes + "</color>" + "分钟";
            }

            if (t.Seconds > 0)
            {
                value = value + colorTagStart + t.Seconds + "</color>" + "秒";
            }

            return value;
        }


        public static long GetTimeStamp(bool bflag = true)
        {
            // The result is seconds, or milliseconds when bflag is false, since the Unix epoch in
            // UTC. Convert.ToInt64 rounds the fraction to the nearest whole number.
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            long ret;
            if (bflag)
                ret = Convert.ToInt64(ts.TotalSeconds);
            else
                ret = Convert.ToInt64(ts.TotalMilliseconds);
            return ret;
        }

        public static BigInteger Lerp(BigInteger a, BigInteger b, float t)
        {
            BigInteger num = 0;
            // t is clamped to 0–1, and at 1 or above b is returned exactly.
            if (Mathf.Clamp01(t) >= 1f)
            {
                num = b;
            }
            else
            {
                // t is taken in steps of 1/10000 and the blend is done in integers, so very large
                // amounts never pass through float. With a 100, b 200 and t 0.25, s is 2500 and
                // the result is (1,000,000 + 250,000) / 10000 = 125.
                int s = (int) (Mathf.Clamp01(t) * 10000);
                num = a * 10000 + (b - a) * s;
                num /= 10000;
            }

            return num;
        }

        public static string serializeNumber(string currency)
        {
            // BigInteger.Parse throws a FormatException for text that is not an integer.
            return serializeNumber(BigInteger.Parse(currency));
        }

        public static string serializeNumber(BigInteger currency)
        {
            int i = 0;
            string ret = currency.ToString();
            // i starts as the digit count divided by three and picks the divisor. 1,234,567 has 7
            // digits, so i is 2 and the value is cut to 1234, then divided to 1.234.
            i = ret.Length / 3;

            float totalNum = 0;
            if (i > 1)
            {
                totalNum = (float) (currency / (BigInteger) (Math.Pow(1000, i - 1))) / 1000;
            }
            else
            {
                // With fewer than six digits the whole value is divided by 1000^i. 999 gives 0.999
                // with i at 1, while one or two digits keep i at 0 and the value itself.
                totalNum = (float) currency / (int) (Math.Pow(1000, i));
            }

            // The unit index steps up while the figure exceeds 500, up to index 30 at most.
            while (totalNum > 500)
            {
                if (i < 30)
                {
                    i++; //increment prefix index
                    totalNum /= 1000;
                    continue;
                }

                break;
            }

            // The index steps down while the figure is a fraction. 0.999 becomes 999 at i 0, and
            // 600,000 (i 2, figure 0.6) becomes 600 at i 1.
            while (totalNum > 0 && totalNum < 1 && i > 0)
            {
                i--;
                totalNum *= 1000;
            }

            // Index 0 prints only the integer part. Any other index rounds the figure to two
            // decimals and appends the MoneyUnit name for i, so 1,234,567 becomes 1.23 with unit
            // 2.
            if (i == 0)
            {
                ret = ((int) (totalNum)).ToString();
            }
            else
            {
                ret = (float) decimal.Round((decimal) totalNum, 2) + ((MoneyUnit) i).ToString();
            }

            return ret;
        }

        public static bool isGuideRuning(bool isForcer = false)
        {
            // With isForcer, step values −1, −2 and anything from 100 up count as not running;
            // without it, only −2 does.
            if (isForcer)
            {
                return SingletonBase<GameDataManager>.instance.Domain.guideStepId != -1 &&
                       SingletonBase<GameDataManager>.instance.Domain.guideStepId != -2 &&
                       SingletonBase<GameDataManager>.instance.Domain.guideStepId < 100;
            }

            return SingletonBase<GameDataManager>.instance.Domain.guideStepId != -2;
        }

        public static bool isStation(int id)
        {
            // Facility ids 1, 4, 6, 8, 11 and 13 are stations. This choice selects the seat-based
            // earnings and the station queue formula.
            if (id == 1
                || id == 4
                || id == 6
                || id == 8
                || id == 11
                || id == 13
            )
            {
                return true;
            }

            return false;
        }
    }
}
