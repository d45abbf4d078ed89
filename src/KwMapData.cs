using System.Collections.Generic;

/// <summary>
/// Master-data record of a map spot ("map" in master/all): its scene, the level that opens it, how
/// to get there, and the spots it connects to with their coin cost.
/// </summary>
public class KwMapData
{
	public int id;

	public string name;

	public int level;

	public string way2go;

	public string scene_name;

	public List<KwMapConnection> ListConnection;
}
