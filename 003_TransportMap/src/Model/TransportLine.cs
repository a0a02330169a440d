/*
 * A transport line whose name and color are stored encoded and decoded on first read. Its
 * schedules are loaded from the app database and cached.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TransportMap.Utils.Unicode;

namespace TransportMap.Model
{
    public class TransportLine : BaseObject
    {
        private string name;
        private string color;
        private string simplifiedName;

        private List<Schedule> schedule;

        public int TypeID { get; set; }

        public int TypeOrder { get; set; }

        /// <summary>
        /// Decoded once and cached, so a later change to NameC does not refresh Name. The same
        /// holds for Color and ColorC.
        /// </summary>
        public string Name => name ?? (name = Crypt.Decode(NameC));

        public string Color => color ?? (color = Crypt.Decode(ColorC));

        public string SimplifiedName => simplifiedName ?? (simplifiedName = Name.Translit().ToUpper());

        public string NameC { get; set; }

        public string ColorC { get; set; }

        public TransportType GetTransportType()
        {
            return (TransportType) TypeID;
        }

        /// <summary>
        /// Filters all schedules by this line's ID. FindAll never gives null, so the first result,
        /// even an empty list, is kept for later calls.
        /// </summary>
        public async Task<List<Schedule>> GetScheduleAsync()
        {
            if (schedule != null)
                return schedule;

            var schedules = await App.Database.GetSchedulesAsync();
            return schedule = schedules.FindAll(x => x.LineID == ID);
        }

        /// <summary>
        /// Counts 3 for each run of equal Days strings plus 2 per schedule, so equal Days must be
        /// adjacent to share one run. Days 1111100, 1111100, 0000011 give 3+2+2+3+2 = 12.
        /// </summary>
        public static int GetScheduleLinesCount(List<Schedule> list)
        {
            var count = 0;
            var prevDays = (string) null;
            foreach (var item in list)
            {
                if (prevDays != item.Days)
                {
                    prevDays = item.Days;
                    count += 3;
                }

                count += 2;
            }

            return count;
        }
    }
}
