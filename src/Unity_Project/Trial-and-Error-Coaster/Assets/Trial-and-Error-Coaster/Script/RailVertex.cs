/*
 * A track control point: a position, forward and reverse Bezier handles, an up vector, a bank
 * angle in degrees and a derived bank vector. The bank vector is up rotated by 90 + degree about
 * the horizontal forward tangent, scaled by RAIL_WIDTH. Serialize and Deserialize use 14
 * comma-separated fields rounded to four decimals. fromText reads 13 tab-separated fields in which
 * the position is relative to the previous vertex. The bank is never stored and is recomputed on
 * read. A vertex with a vertical tangent reuses the static prev_bank, so vertices must be read in
 * track order.
 */
using UnityEngine;
using System.Globalization;

public class RailVertex {
    public enum enumRailVertexType {
        RVT_POINT,
        RVT_ENTERTOELEVATOR,
        RVT_END,

        RVT_MAX,
    }

	public enumRailVertexType type;
	public Vector3 point;
	public Vector3 bezier_f;
	public Vector3 bezier_r;
	public Vector3 up;
	public float degree;

	public Vector3 bank;

	public int index;

	public RailVertex() {
		type = enumRailVertexType.RVT_POINT;
	}

	/// <summary>
	/// The reverse handle points opposite the forward one and is shortened to length 0.1.
	/// </summary>
	public RailVertex(Vector3 pos, Vector3 bezier) {
		this.point = pos;
		this.bezier_f = bezier;

		this.degree = 0.0f;
		this.up = Vector3.up;
		Quaternion q = Quaternion.AngleAxis(90.0f + this.degree, bezier);
		this.bank = q * up * Constract.RAIL_WIDTH;

		this.bezier_r = bezier * -1;
		this.bezier_r = this.bezier_r.normalized * 0.1f;
	}

	public string Serialize() {
		// Fields: 0 type, 1-3 point, 4-6 bezier_f, 7-9 bezier_r, 10-12 up, 13 degree. Invariant
		// culture keeps "." as the decimal mark, so commas only separate fields.
		string[] buf = new string[14];
		buf[0] = ((int)this.type).ToString();

		vector_to_cell(buf, 1, this.point);

		vector_to_cell(buf, 4, this.bezier_f);

		vector_to_cell(buf, 7, this.bezier_r);

		vector_to_cell(buf, 10, this.up);

		buf[13] = this.degree.ToString(CultureInfo.InvariantCulture);

		return string.Join(",", buf);
	}

	/// <summary>
	/// Needs at least 14 fields; a bad number makes the parse throw.
	/// </summary>
	public static RailVertex Deserialize(string line) {
		RailVertex vertex = new RailVertex();

		string[] buf = line.Split(',');

		vertex.type = (enumRailVertexType)int.Parse(buf[0]);

		vertex.point = cell_to_vec(buf, 1);

		vertex.bezier_f = cell_to_vec(buf, 4);

		vertex.bezier_r = cell_to_vec(buf, 7);

		vertex.up = cell_to_vec(buf, 10);

		vertex.degree = float.Parse(buf[13], CultureInfo.InvariantCulture);

		vertex.bankUpdate();
		return vertex;
	}

	public RailVertex Clone() {
		// Every field is a value type, so the shallow copy is independent.
		return this.MemberwiseClone() as RailVertex;
	}

	/// <summary>
	/// With degree 0, up (0,1,0) and tangent (1,0,0), the 90° rotation about x gives bank
	/// (0,0,RAIL_WIDTH). A tangent with zero x and z takes the last computed bank instead.
	/// </summary>
	public void bankUpdate() {
		Vector3 c_posz = this.bezier_f;
		if (c_posz.x == 0 && c_posz.z == 0) {
			this.bank = prev_bank;
			return;
		}
		c_posz.y = 0.0f;
		Quaternion q = Quaternion.AngleAxis(90.0f + this.degree, c_posz);
		this.bank = q * up * Constract.RAIL_WIDTH;
		prev_bank = this.bank;
	}

	public void roundBezier() {
		roundVector(ref this.bezier_f);
		roundVector(ref this.bezier_r);
	}

    /// <summary>
    /// Shared by all vertices: the bank most recently computed by bankUpdate or fromText.
    /// </summary>
    private static Vector3 prev_bank;
	public static RailVertex fromText(string line, RailVertex prev) {
		RailVertex vertex = new RailVertex();

        // Empty lines and lines with fewer than 13 fields give null.
        if (line.Equals(string.Empty)) return null;

		string[] buf = line.Split('\t');
		if (buf.Length < 13) {
			return null;
		}

		// Columns 0-2 are an offset from the previous vertex; the first vertex (prev null) is
		// absolute.
		vertex.point = cell_to_vec(buf, 0);
		if (prev != null) {
			vertex.point += prev.point;
		}

		vertex.bezier_f = cell_to_vec(buf, 3);

		vertex.bezier_r = cell_to_vec(buf, 6);

		vertex.up = cell_to_vec(buf, 9);

		vertex.degree = float.Parse( buf[12], CultureInfo.InvariantCulture );

		Vector3 c_posz = vertex.bezier_f;
		if (c_posz.x == 0 && c_posz.z == 0) {
			vertex.bank = prev_bank;
		} else {
			c_posz.y = 0.0f;
			Quaternion q = Quaternion.AngleAxis( 90.0f + vertex.degree, c_posz );
			vertex.bank = q * vertex.up * Constract.RAIL_WIDTH;
			prev_bank = vertex.bank;
		}

		return vertex;
	}

	public static Vector3 cell_to_vec(string[] cell, int s)
	{
		float[] val = new float[3];
		for (int i = 0; i < 3; i++)
		{
			string tmp = cell[s + i].Trim();
			val[i] = float.Parse(tmp, CultureInfo.InvariantCulture);
		}
		return new Vector3(val[0], val[1], val[2]);
	}

	/// <summary>
	/// 1.23456 becomes 12345.6, rounds to 12346 and ends as 1.2346; v*10000 must fit in an int, so
	/// |v| must stay below about 214748.
	/// </summary>
	public static void roundFloat(ref float v)
	{
		v = Mathf.RoundToInt(v * 10000) / 10000.0f;
	}

	public static void roundVector(ref Vector3 v)
	{
		roundFloat(ref v.x);
		roundFloat(ref v.y);
		roundFloat(ref v.z);
	}

	private void vector_to_cell(string[] cell, int cellidx, Vector3 v)
	{
		// Only the local copy is rounded, so the vertex keeps its full precision.
		roundVector(ref v);
		cell[cellidx] = v.x.ToString(CultureInfo.InvariantCulture);
		cell[cellidx + 1] = v.y.ToString(CultureInfo.InvariantCulture);
		cell[cellidx + 2] = v.z.ToString(CultureInfo.InvariantCulture);
	}
}
