/*
 * Models Google Fit data sources and datasets. DataType, Device and Application are empty shells
 * that DataSource only holds as references. Dataset turns its time range, source id, page token
 * and points into a JSON object through MiniJSON and reads them back, using one set of key
 * constants in both directions. Point handles the JSON form of each point: ToJSON calls
 * Point.ToJSONComponent and FromJSON calls Point's dictionary constructor.
 */
using System.Collections.Generic;

namespace GoogleFit {
	public class DataSource
	{
		public string DataStreamId;
		public string Name;
		public string DataStreamName;
		public string Type;
		public DataType DataTypeComponent;
		public Device DeviceComponent;
		public Application ApplicationComponent;
	}

	public class DataType
	{
		public DataType() { }
	}

	public class Device
	{
		public Device() { }
	}

	public class Application
	{
		public Application() { }
	}

	public class Dataset
	{
		/// <summary>
		/// Both ToJSON and FromJSON use these keys, so a dataset written by one is read back field
		/// for field by the other.
		/// </summary>
		private const string START_KEY = "minStartTimeNs";
		private const string END_KEY = "maxEndTimeNs";
		private const string SOURCE_KEY = "dataSourceId";
		private const string PAGE_KEY = "nextPageToken";
		private const string POINT_KEY = "point";

		public long MinStartTimeNs;
		public long MaxEndTimeNs;
		public string DataSourceId;
		public string NextPageToken;
		public List<Point> Points;

		/// <summary>
		/// Constructor
		/// </summary>
		public Dataset() {
			// Points starts as an empty list, so ToJSON and HasPoints can run on a new object
			// without a null check.
			this.Points = new List<Point>();
		}

		/// <summary>
		/// FromJSON constructor
		/// </summary>
		/// <param name="json">JSON string.</param>
		public Dataset(string json) {
			// FromJSON always replaces Points, so this constructor also leaves a non-null list
			// when no "point" key is present.
			this.FromJSON(json);
		}

		/// <summary>
		/// Converts the Dataset object to a JSON string.
		/// NOTE: metadata and originDataSourceId are not encoded.
		/// </summary>
		/// <returns>The JSON.</returns>
		public string ToJSON()
		{
			var jsonObject = new Dictionary<string, object>();

			jsonObject.Add(START_KEY, this.MinStartTimeNs);
			jsonObject.Add(END_KEY, this.MaxEndTimeNs);
			jsonObject.Add(SOURCE_KEY, this.DataSourceId);

			// A null or empty token is left out of the JSON, and FromJSON then leaves
			// NextPageToken as it was.
			if (!string.IsNullOrEmpty(this.NextPageToken)) {
				jsonObject.Add(PAGE_KEY, this.NextPageToken);
			}

			var jsonPoints = new List<object>();

			// An empty Points list is still written, as an empty "point" array.
			for (var i = 0; i < this.Points.Count; i++) {
				jsonPoints.Add(this.Points[i].ToJSONComponent());
			}

			jsonObject.Add(POINT_KEY, jsonPoints);

			return MiniJSON.Json.Serialize(jsonObject);
		}

		/// <summary>
		/// Initializes the values of this object from a JSON string.
		/// NOTE: metadata and originDataSourceId are not decoded.
		/// </summary>
		/// <param name="json">JSON string.</param>
		public void FromJSON(string json)
		{
			// The text must parse to a JSON object; otherwise the cast gives null and the
			// ContainsKey calls below throw.
			var jsonObject = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

			if (jsonObject.ContainsKey(START_KEY)) {
				// Convert.ToInt64 accepts whatever numeric type the parser returns for the value.
				this.MinStartTimeNs = System.Convert.ToInt64(jsonObject[START_KEY]);
			}

			if (jsonObject.ContainsKey(END_KEY)) {
				this.MaxEndTimeNs = System.Convert.ToInt64(jsonObject[END_KEY]);
			}

			if (jsonObject.ContainsKey(PAGE_KEY)) {
				// A direct cast, so a non-string value throws InvalidCastException, while a JSON
				// null simply sets null.
				this.NextPageToken = (string)jsonObject[PAGE_KEY];
			}

			if (jsonObject.ContainsKey(SOURCE_KEY)) {
				this.DataSourceId = (string)jsonObject[SOURCE_KEY];
			}

			// Points is reset before reading, so calling FromJSON again does not add to the old
			// points.
			this.Points = new List<Point>();

			if (jsonObject.ContainsKey(POINT_KEY)) {
				var jsonPoints = jsonObject[POINT_KEY] as List<object>;
				for (var i = 0; i < jsonPoints.Count; i++)
				{
					// An element that is not a JSON object reaches the Point constructor as null.
					this.Points.Add(new Point(jsonPoints[i] as Dictionary<string, object>));
				}
			}
		}

		public bool HasPoints ()
		{
			return this.Points.Count > 0;
		}
	}
}
