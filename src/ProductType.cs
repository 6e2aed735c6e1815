/// <summary>
/// Separates consumable from non-consumable products; Consumable is the zero default value.
/// </summary>
public enum ProductType
{
	Consumable,
	NonConsumable
}
