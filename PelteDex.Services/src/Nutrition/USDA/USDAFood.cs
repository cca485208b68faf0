using PelteDex;

namespace PelteDex.Services.Nutrition.USDA
{
    /// <summary>
    /// Food entry from the USDA database, identified by a numeric ID and a numeric food-group
    /// category.
    /// </summary>
    public class USDAFood : IFood
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int Category { get; set; }
        public string CategoryName
        {
            // Looks Category up in the FoodGroups dictionary, so a category code missing from that
            // table throws on read.
            get { return USDADatabase.FoodGroups[Category]; }
        }
        public double Refuse { get; set; }
        public string ServingSize { get; set; }

        public USDAFood()
        {
            Refuse = 0.0;
        }

        public USDAFood(int id, string name, int category)
            : this()
        {
            ID = id;
            Name = name;
            Category = category;
        }

        public override string ToString()
        {
            return string.Format("#{0} {1}, {2}", ID, Name, ServingSize);
        }

        /// <summary>
        /// ServingSize is a string, so the replica shares it by reference, which is harmless since
        /// strings are immutable.
        /// </summary>
        public IFood Clone()
        {
            USDAFood replica = new USDAFood(ID, Name, Category);
            replica.Refuse = Refuse;
            replica.ServingSize = ServingSize;
            return replica;
        }
    }

}
