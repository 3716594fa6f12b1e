/*
 * Runs a stone projectile that can be grabbed and thrown. Setup caches the physics parts and sets
 * Health from the magic unit. While grabbed, Update moves the stone to the pointer, and OnThrow
 * launches it with the pointer's last per-frame movement. Monster hits deal damage scaled by speed
 * and drain Health. An empty Health, or landing before the split limit param1 is reached, calls
 * explode, which spawns param2 smaller fragments with a higher explode_time. Setup must run before
 * Update or any collision, since both use Body, capCollider and magic_unit.
 */
using UnityEngine;

public class StoneMagic : MonoBehaviour, IGrabbable
{
	public MagicUnit magic_unit;

	public void OnGrab()
	{
		this.isGrab = true;
		// Velocity is zeroed and gravity turned off so physics does not fight the position that
		// BeGrabed sets each frame.
		this.Body.velocity = Vector3.zero;
		this.Body.angularVelocity = Vector3.zero;
		this.Body.useGravity = false;
	}

	public void Setup(MagicUnit mu)
	{
		this.magic_unit = mu;
		this.Body = base.GetComponent<Rigidbody>();
		this.spriteHeight = base.GetComponent<SpriteRenderer>().bounds.size.y;
		this.Health = mu.base_damage;
		this.capCollider = base.GetComponent<CapsuleCollider>();

		// Fragments made by explode have explode_time of 1 or more, so only the first stone plays
		// the spawn tween.
		if (this.explode_time == 0)
		{
			TweenHelper.RewindAndPlayTween(base.gameObject, Strings.StringTable.SpawnTweenId());
		}
	}

	private void BeGrabed()
	{
		// The previous position is kept so OnThrow can take the movement between the last two
		// frames.
		this.lastMousePos = this.mousePosition;
		this.mousePosition = CommonUtility.GetMouseWorldPos(base.transform);
		// This keeps the sprite's bottom edge at or above Ground; with ground y 0 and sprite
		// height 4, y is held at 2 or higher.
		if (this.mousePosition.y < MainController.Instance.GameScene.transform.Find("Ground").position.y + this.spriteHeight / 2f)
		{
			this.mousePosition.y = MainController.Instance.GameScene.transform.Find("Ground").position.y + this.spriteHeight / 2f;
		}
		base.transform.position = new Vector3(this.mousePosition.x, this.mousePosition.y, base.transform.position.z);
	}

	public void OnThrow()
	{
		this.isGrab = false;
		this.Body.useGravity = true;
		Vector3 deltaPosition = this.mousePosition - this.lastMousePos;
		// A 2-unit move in the last frame with the default throwForce of 18 gives a speed of 36.
		this.Body.velocity = deltaPosition * this.throwForce;
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (!this.isGround && collision.gameObject.tag == "Ground")
		{
			this.isGround = true;
			// A fragment still below param1 splits again on its first touch of the ground.
			if (this.explode_time != 0 && this.explode_time < this.magic_unit.param1)
			{
				this.explode();
				return;
			}
		}
		if (collision.gameObject.CompareTag("Monster"))
		{
			Vector3 velocity = this.Body.velocity;
			// Hits at speed 5 or lower leave the monster untouched.
			if (velocity.magnitude > 5f)
			{
				velocity = this.Body.velocity;
				// Damage is capped at base_damage. For example, speed 10 with param3 2 and
				// base_damage 30 takes the else branch and deals 20.
				if (velocity.magnitude * this.magic_unit.param3 > this.magic_unit.base_damage)
				{
					MonsterManager component = collision.gameObject.GetComponent<MonsterManager>();
					float base_damage = this.magic_unit.base_damage;
					float base_hor_force = this.magic_unit.base_hor_force;
					float base_ver_force = this.magic_unit.base_ver_force;
					velocity = default(Vector3);
					component.TakeDamage(base_damage, null, base_hor_force, base_ver_force, velocity, "FakeName", false);
					this.Health -= this.magic_unit.base_damage;
				}
				else
				{
					Debug.Log("魔法封技 damage = " + float.Parse(BuffDataTable.GetAll()[int.Parse(this.magic_unit.level)].GetDamage()).ToString());
					MonsterManager component2 = collision.gameObject.GetComponent<MonsterManager>();
					velocity = this.Body.velocity;
					float base_damage2 = velocity.magnitude * this.magic_unit.param3;
					float base_hor_force2 = this.magic_unit.base_hor_force;
					float base_ver_force2 = this.magic_unit.base_ver_force;
					velocity = default(Vector3);
					component2.TakeDamage(base_damage2, null, base_hor_force2, base_ver_force2, velocity, "FakeName", false);
					StoneMagic stoneMagic = this;
					float num = this.Health;
					velocity = this.Body.velocity;
					stoneMagic.Health = num - velocity.magnitude * this.magic_unit.param3;
				}
			}
		}
		// This is checked after every collision, not only monster hits.
		if (this.Health <= 0f)
		{
			this.explode();
		}
	}

	private void Update()
	{
		if (this.isGrab)
		{
			this.isGround = false;
			// While the stone is held, no layers are excluded from its collisions.
			this.capCollider.excludeLayers = 0;
			this.BeGrabed();
		}
		if (this.isGround)
		{
			// On the ground, stones slower than 120 stop colliding with the layers in mask 768.
			if (this.Body.velocity.magnitude < 120f)
			{
				this.capCollider.excludeLayers = 768;
			}
			else
			{
				this.capCollider.excludeLayers = 0;
			}
			// Once a grounded stone's explode_time equals param1, it explodes without splitting,
			// which ends the chain.
			if (this.explode_time == this.magic_unit.param1)
			{
				this.explode();
			}
		}
		this.lifeTime += Time.deltaTime;
		if (this.lifeTime > this.lifeTime_total)
		{
			Object.Destroy(base.gameObject);
		}
	}

	private void FXShowMagicDamage(float magicDamage)
	{
		DamageTextManager.ShowDamageText(magicDamage, base.transform.Find("CenterDot"), "FakeName", false);
	}

	private void explode()
	{
		// At the split limit, only the effect plays and the stone is destroyed.
		if (this.explode_time < this.magic_unit.param1)
		{
			for (int i = 0; i < this.magic_unit.param2; i++)
			{
				// Each clone starts with this stone's field values, and the lines below overwrite
				// some of them.
				GameObject gameObject = Object.Instantiate<GameObject>(base.gameObject, base.transform.position, Quaternion.identity);
				StoneMagic component = gameObject.GetComponent<StoneMagic>();
				component.Health = this.magic_unit.base_damage * 1f / 2f;
				component.magic_unit.base_damage = this.magic_unit.base_damage * 1f / 2f;
				// Each generation moves one step closer to param1, which limits how deep the
				// splitting can go.
				component.explode_time++;
				Debug.Log("炸石头：" + component.explode_time);
				component.capCollider.radius /= 2.5f;
				component.Body.drag /= 2f;
				component.isGrab = false;
				component.isGround = false;
				component.Body.useGravity = true;
				gameObject.GetComponent<SpriteRenderer>().sprite = this.stone_sprites[UnityEngine.Random.Range(0, this.stone_sprites.Length)];
				component.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
				// The integer Random.Range excludes its upper bound, so the x offset is -20 to 19
				// and the y offset is 0 to 19.
				gameObject.transform.position = base.transform.position + new Vector3((float)UnityEngine.Random.Range(-20, 20), (float)UnityEngine.Random.Range(0, 20), 0f);
				Vector3 normalized = (gameObject.transform.position - base.transform.position).normalized;
				string str = "方向：";
				Vector3 vector = normalized;
				Debug.Log(str + vector.ToString());
				component.Body.velocity = Vector3.zero;
				// Only the sign of the horizontal offset sets the sideways push, and every
				// fragment also gets the same upward impulse.
				component.Body.AddForce(new Vector3(normalized.x, 0f, 0f) * 100000f, UnityEngine.ForceMode.Impulse);
				component.Body.AddForce(new Vector3(0f, 1f, 0f) * 50000f, UnityEngine.ForceMode.Impulse);
				string str2 = "速度：";
				Vector3 velocity = component.Body.velocity;
				Debug.Log(str2 + velocity.ToString());
				// A clone whose StoneMagic component is disabled is removed at once.
				if (!component.enabled)
				{
					Object.Destroy(gameObject);
				}
			}
		}
		FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_stone_magic_explode, base.transform, 15f);
		Object.Destroy(base.gameObject);
	}

	public float throwForce = 18f;

	public Sprite[] stone_sprites;

	public int explode_time;

	public bool isGround;

	public bool isGrab;

	public Vector3 lastMousePos;

	public Vector3 mousePosition;

	public Rigidbody Body;

	public float spriteHeight;

	public float Health;

	public CapsuleCollider capCollider;

	public float lifeTime;

	public float lifeTime_total = 45f;
}
