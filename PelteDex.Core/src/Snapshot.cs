/*
 * Describes one recipe photo: the owning recipe ID, its own ID, a caption and optional identifiers
 * for the Flickr and Picasa photo services.
 */
namespace PelteDex.Core
{
  public class Snapshot
  {

    #region Variables

    protected string id;
    protected string recipe;
    protected string caption;
    protected string flickrId;
    protected string picasaUri;

    #endregion // Variables

    #region Properties

    public string Recipe
    { get { return recipe; } set { recipe = value; } }

    public string ID
    { get { return id; } set { id = value; } }

    public string Caption
    { get { return caption; } set { caption = value; } }

    public string FlickrID
    { get { return flickrId; } set { flickrId = value; } }

    public string PicasaUri
    { get { return picasaUri; } set { picasaUri = value; } }

    #endregion // Properties

    /// <summary>
    /// All fields stay null until set through the properties.
    /// </summary>
    public Snapshot()
    {
    }

    public Snapshot(string recipeId, string snapshotId, string caption)
    {
      recipe = recipeId;
      id = snapshotId;
      this.caption = caption;
    }

    public Snapshot(string recipeId, string snapshotId, string caption, string flickrId, string picasaUri)
    {
      recipe = recipeId;
      id = snapshotId;
      this.caption = caption;
      this.flickrId = flickrId;
      this.picasaUri = picasaUri;
    }

    public override string ToString()
    {
      // Null parts print as nothing, e.g. caption "Crust" and id "7" give "Crust (7)".
      return caption + " (" + id + ")";
    }

    public Snapshot Clone()
    {
      // Copies all five fields into a new Snapshot; Recipe.Clone shares snapshots instead of
      // calling this.
      return new Snapshot(recipe, id, caption, flickrId, picasaUri);
    }
  }
}
