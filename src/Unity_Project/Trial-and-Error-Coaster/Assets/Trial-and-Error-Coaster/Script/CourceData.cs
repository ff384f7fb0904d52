/*
 * Saves and loads a rail course to a per-slot XML file under Application.persistentDataPath, using
 * XmlSerializer on a CourceData instance. save converts the commands to their serializable form
 * and each vertex to a string before writing. load, then getCommanList and getVertexList, turn a
 * stored file back into runtime lists. Failures come back as false, null or an empty string rather
 * than as exceptions.
 */
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CourceData
{
    //スロット保存時のバージョン
    static int current_version = 100;

    public int version;
    public string name;

    public List<RailCommandSerializable> rail_command;
    public List<List<RailVertexSerializable>> rail_vertex_list;
    /// <summary>
    /// The inner lists mirror vert_list: one string per vertex, produced by RailVertex.Serialize.
    /// </summary>
    public List<List<string>> rail_vertex_list_str;

    public List<RailCamera> rail_cam_list;

    public static bool save(int slot,List<RailCommand> cmd, List<List<RailVertex>> vert_list, List<RailCamera> cam_list)
    {
        // Slot 3 gives "slot3", so the file becomes persistentDataPath/slot3.xml.
        string name = "slot"+slot;

        CourceData data = new CourceData();
        data.version = current_version;
        data.name = name;
        data.rail_command = new List<RailCommandSerializable>();
        for(int n = 0; n < cmd.Count; n++ )
        {
            data.rail_command.Add(cmd[n]);
        }
        data.rail_vertex_list_str = new List<List<string>>();
        for (int i = 0; i < vert_list.Count; i++)
        {
            data.rail_vertex_list_str.Add( new List<string>());
            List<string> list = data.rail_vertex_list_str[i];
            for(int j = 0; j < vert_list[i].Count; j++)
            {
                list.Add(vert_list[i][j].Serialize());
            }
        }
        // The caller's camera list is stored by reference, not copied.
        data.rail_cam_list = cam_list;

        // Any exception while writing, including an XML serialization error, becomes a false
        // return.
        try
        {
            CourceData.Seialize(name, data);
        }
        catch (System.Exception)
        {
            return false;
        }
        return true;
    }

    public static CourceData load(int slot)
    {
        string name = "slot" + slot;
        try
        {
            // A missing file or unreadable XML ends in the catch and yields null, so callers must
            // check the result before calling getCommanList or getVertexList.
            CourceData data = CourceData.Deserialize<CourceData>(name);
            return data;
        }
        catch (System.Exception)
        {

        }
        return null;
    }

    public List<RailCommand> getCommanList()
    {
        List<RailCommand> ret = new List<RailCommand>();
        for(int i = 0; i < rail_command.Count; i++)
        {
            ret.Add(rail_command[i]);
        }
        return ret;
    }

    public List<List<RailVertex>> getVertexList()
    {
        List<List<RailVertex>> ret = new List<List<RailVertex>>();
        // Reverses the string step in save: each string goes through RailVertex.Deserialize,
        // keeping both the outer and inner order.
        for (int i = 0; i < rail_vertex_list_str.Count; i++)
        {
            ret.Add(new List<RailVertex>());
            List<RailVertex> list = ret[i];
            for (int j = 0; j < rail_vertex_list_str[i].Count; j++)
            {
                list.Add(RailVertex.Deserialize(rail_vertex_list_str[i][j])); 
            }
        }
        return ret;
    }

    //デバッグ用
    public static string getText(int slot)
    {
        string name = "slot" + slot;
        string path = Application.persistentDataPath + "/" + name + ".xml";
        try
        {
            string text = System.IO.File.ReadAllText(path);
            return text;
        }
        catch(System.Exception)
        {

        }
        return string.Empty;
    }

	public static T Seialize<T>(string name, T data)
	{
		string filePath = Application.persistentDataPath + "/" + name + ".xml";
		// FileMode.Create overwrites an existing slot file.
		using (var stream = new FileStream(filePath, FileMode.Create))
		{
			var serializer = new XmlSerializer(typeof(T));
			serializer.Serialize(stream, data);
		}
		return data;
	}


	public static T Deserialize<T>(string name)
	{
		string filePath = Application.persistentDataPath + "/" + name + ".xml";
		// FileMode.Open throws if the file does not exist, which load turns into null.
		using (var stream = new FileStream(filePath, FileMode.Open))
		{
			var serializer = new XmlSerializer(typeof(T));
			return (T)serializer.Deserialize(stream);
		}
	}
}
