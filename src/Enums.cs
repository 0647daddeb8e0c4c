/// <summary>
/// Moods that select attacks, weaknesses and clip sets, and the movement states that select clips.
/// </summary>
public enum e_emotion {
	sad,
	angry,
	happy,
	calm
}

public enum e_state {
	idle,
	moving,
	jumping,
	falling
}
