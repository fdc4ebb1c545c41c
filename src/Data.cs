/// <summary>
/// Process-wide holder of the selected stage number, which defaults to 1, and of the sound flag.
/// </summary>
public class Data {

    public static readonly Data instance = new Data();

	public int stageId = 1;
	public bool isSoundOn = true;

}
