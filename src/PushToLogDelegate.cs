namespace Brarolio
{
	/// <summary>
	/// Primeste mesajele log-ului si progresul operatiunii curente.
	/// </summary>
	public delegate void PushToLogDelegate(string message, int percent, int maximum);
}
