using System.Globalization;
using UnityEngine;
using Bravonex.Lib.Xkomachi;

namespace Bravonex.Helper
{
	/// <summary>
	/// Attribute text read as an int with the invariant culture; a missing attribute gives the
	/// default.
	/// </summary>
	public class EvaluateInt : Evaluate<int>
	{
		private string text;
		private int def;

		public EvaluateInt(string text, int def = 0)
		{
			this.text = text;
			this.def  = def;
		}

		public int Eval()
		{
			return text == null ? def : int.Parse(text, CultureInfo.InvariantCulture);
		}
	}

	public class EvaluateFloat : Evaluate<float>
	{
		private string text;
		private float def;

		public EvaluateFloat(string text, float def = 0f)
		{
			this.text = text;
			this.def  = def;
		}

		public float Eval()
		{
			return text == null ? def : float.Parse(text, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Like EvaluateInt, but a missing attribute gives null.
	/// </summary>
	public class EvaluateNInt : Evaluate<int?>
	{
		private string text;

		public EvaluateNInt(string text)
		{
			this.text = text;
		}

		public int? Eval()
		{
			return text == null ? (int?)null : int.Parse(text, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Two attributes read as x and y; each one missing takes its part of the default.
	/// </summary>
	public class EvaluateVector2 : Evaluate<Vector2>
	{
		private EvaluateFloat x;
		private EvaluateFloat y;

		public EvaluateVector2(string x, string y, Vector2 def)
		{
			this.x = new EvaluateFloat(x, def.x);
			this.y = new EvaluateFloat(y, def.y);
		}

		public Vector2 Eval()
		{
			return new Vector2(x.Eval(), y.Eval());
		}
	}

	/// <summary>
	/// An Xkomachi expression evaluated as a condition.
	/// </summary>
	public class VariableBool : Evaluate<bool>
	{
		private Token token;

		public VariableBool(Token token)
		{
			this.token = token;
		}

		public bool Eval()
		{
			return (token.Eval() as IBoolType).ToBool();
		}
	}
}
