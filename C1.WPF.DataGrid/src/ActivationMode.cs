/// <summary>
/// Internal three-value state whose members are Disabled, Enabled and Active, in that order.
/// </summary>
internal enum ActivationMode
{
	Disabled,
	Enabled,
	Active
}
