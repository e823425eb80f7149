// Stand-in for Photon PUN 1 (classic): the room the client is in (local, offline).
public class Room
{
	public Room(string name)
	{
		this.name = name;
	}

	public string name { get; private set; }
}
