public interface IGauge
{
	float Amount { get; set; }
}
