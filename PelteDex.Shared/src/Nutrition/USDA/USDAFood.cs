/*
 * Holds a USDA food record: an ID, a name, a numeric food-group category, a refuse amount and a
 * serving size. Clone copies it field by field to meet the IFood contract.
 */
using System;

namespace PelteDex.Shared.Nutrition.USDA
{
    public class USDAFood : IFood
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int Category { get; set; }
        public string CategoryName
        {
            get
            {
                // Looked up in USDADatabaseBase.FoodGroups on each read, so the name reflects that
                // table at read time, not at construction.
                return USDADatabaseBase.FoodGroups[Category];
            }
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
            // ServingSize is not set by any constructor; when it is null, String.Format prints it
            // as empty.
            return String.Format("#{0} {1}, {2}", ID, Name, ServingSize);
        }

        public IFood Clone()
        {
            // The constructor copies ID, name and category; the initializer then adds refuse and
            // serving size.
            var retVal = new USDAFood(ID, Name, Category)
                   {
                       Refuse = Refuse,
                       ServingSize = ServingSize
                   };
            return retVal;
        }
    }
}
