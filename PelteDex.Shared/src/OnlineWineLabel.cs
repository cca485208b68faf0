/*
 * Plain holder for an ID, name and URL of a wine label.
 */
namespace PelteDex.Shared
{
	public class OnlineWineLabel
	{
		public string ID { get; set; }
		public string Name { get; set; }
		public string Url { get; set; }
	}
}
