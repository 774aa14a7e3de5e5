/*
 * Holds one named, timestamped row of six float measures. CaptureSession builds these rows, and
 * ComWorker writes each one as a ToString line into its import file.
 */
using System;

internal sealed class Sample
{
	internal Sample() {
	}

	internal string Name() {
		return this.name;
	}

	internal void Name(string value) {
		this.name = value;
	}

	internal DateTime Timestamp() {
		return this.timestamp;
	}

	internal void Timestamp(DateTime value) {
		this.timestamp = value;
	}

	internal float Measure1() {
		return this.measure1;
	}

	internal void Measure1(float value) {
		this.measure1 = value;
	}

	internal float Measure2() {
		return this.measure2;
	}

	internal void Measure2(float value) {
		this.measure2 = value;
	}

	internal float Measure3() {
		return this.measure3;
	}

	internal void Measure3(float value) {
		this.measure3 = value;
	}

	internal float Measure4() {
		return this.measure4;
	}

	internal void Measure4(float value) {
		this.measure4 = value;
	}

	internal float Measure5() {
		return this.measure5;
	}

	internal void Measure5(float value) {
		this.measure5 = value;
	}

	internal float Measure6() {
		return this.measure6;
	}

	internal void Measure6(float value) {
		this.measure6 = value;
	}

	/// <summary>
	/// Combines the name, the timestamp in a decoded date format and all six measures into one
	/// decoded composite format. No format provider is passed, so the numbers follow the current
	/// culture.
	/// </summary>
	public override string ToString()
	{
		string format = StringResources.DecodeString(-1158645971);
		string text = string.Format(format, new object[] {
			this.name,
			this.timestamp.ToString(StringResources.DecodeString(-1158645769)),
			this.measure1,
			this.measure2,
			this.measure3,
			this.measure4,
			this.measure5,
			this.measure6
		});
		return text;
	}

	private string name;

	private DateTime timestamp;

	/// <summary>
	/// CaptureSession.ToSample fills measure1 to measure6 with open, high, low, close, volume and
	/// the sixth value, in that order.
	/// </summary>
	private float measure1;

	private float measure2;

	private float measure3;

	private float measure4;

	private float measure5;

	private float measure6;
}
