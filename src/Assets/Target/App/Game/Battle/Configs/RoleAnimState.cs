namespace Assets.Target.App.Game.Battle.Configs
{
	// The role's animation states; the lower-case names are the Animator's state names.
	public enum RoleAnimState
	{
		Idle,
		Born,
		Death,
		Fire,
		Trick,
	}
}
