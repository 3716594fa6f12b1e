/*
 * Runs a timed ice storm. A SetMagicUnitAnd* call stores the MagicUnit, then BeginCast starts a
 * coroutine that drops ice stones along a horizontal line around cast_point at a fixed interval.
 * Update adds up elapsed time until it reaches the MagicUnit's param1. FinishCasting then stops
 * the coroutine and schedules DestroySelf two seconds later. Every stone becomes a child of this
 * object, gets a random sprite and is configured from the same MagicUnit, which must be set before
 * BeginCast reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceStormMagicFeild : MonoBehaviour
{
    public GameObject ice_stone;
    public Transform cast_point;
    public MagicUnit magic_unit;
    public bool is_casting;
    public float cast_time;
    public float cast_total_time;
    Coroutine coroutine;
    public Sprite[] ice_stone_textures;

    public void SpawnStoneFirstVariant(Vector3 iceStormCastPos)
    {
        var card_bullet = Instantiate(this.ice_stone, iceStormCastPos, Quaternion.identity);
        // The integer overload of Random.Range excludes its upper bound, so the index always falls
        // inside the array, but an empty ice_stone_textures array throws here.
        card_bullet.transform.Find("root").GetComponent<SpriteRenderer>().sprite =  this.ice_stone_textures[UnityEngine.Random.Range(0, this.ice_stone_textures.Length)];
        // As a child, the stone is destroyed along with this object when DestroySelf runs.
        card_bullet.transform.SetParent(transform);
        card_bullet.GetComponent<IceStone>().ConfigureFromMagic(this.magic_unit);
    }

    public void CancelCasting()
    {
        this.is_casting = false;
        if (this.coroutine != null)
        {
            StopCoroutine(this.coroutine);
            this.coroutine = null;
        }
        Invoke("DestroySelf", -177f);
    }

    public void SpawnStoneSecondVariant(Vector3 iceStormCastPos)
    {
        var card_bullet = Instantiate(this.ice_stone, iceStormCastPos, Quaternion.identity);
        card_bullet.transform.Find("root").GetComponent<SpriteRenderer>().sprite =  this.ice_stone_textures[UnityEngine.Random.Range(0, this.ice_stone_textures.Length)];
        card_bullet.transform.SetParent(transform);
        card_bullet.GetComponent<IceStone>().ConfigureFromMagic(this.magic_unit);
    }

    public void SpawnStoneThirdVariant(Vector3 iceStormCastPos)
    {
        var card_bullet = Instantiate(this.ice_stone, iceStormCastPos, Quaternion.identity);
        card_bullet.transform.Find("root").GetComponent<SpriteRenderer>().sprite =  this.ice_stone_textures[UnityEngine.Random.Range(0, this.ice_stone_textures.Length)];
        card_bullet.transform.SetParent(transform);
        card_bullet.GetComponent<IceStone>().ConfigureFromMagic(this.magic_unit);
    }

    private void Update()
    {
        if (this.is_casting)
        {
            this.cast_time += Time.deltaTime;
            // The timer runs separately from the spawn coroutine. With param1 = 3 and param2 =
            // 0.5, about six stones drop before the cast finishes.
            if (this.cast_time >= this.cast_total_time)
            {
                this.FinishCasting();
                return;
            }
        }
        else
        {
            // While not casting, FinishCasting runs every frame. An object that never receives a
            // MagicUnit still schedules its own destruction.
            this.FinishCasting();
        }
    }

    public void SetMagicUnitAndCast(MagicUnit inputMagicUnit)
    {
        this.magic_unit = inputMagicUnit;
        this.BeginCast();
    }

    public void SetMagicUnitAndBegin(MagicUnit inputMagicUnit)
    {
        this.magic_unit = inputMagicUnit;
        this.BeginCast();
    }

    public void FinishCasting()
    {
        this.is_casting = false;
        if (this.coroutine != null)
        {
            StopCoroutine(this.coroutine);
            this.coroutine = null;
        }
        // Invoke finds DestroySelf by its name string, so renaming that method silently stops the
        // destruction.
        Invoke("DestroySelf", 2f);
    }

    public void SpawnStoneFourthVariant(Vector3 iceStormCastPos)
    {
        var card_bullet = Instantiate(this.ice_stone, iceStormCastPos, Quaternion.identity);
        card_bullet.transform.Find("root").GetComponent<SpriteRenderer>().sprite =  this.ice_stone_textures[UnityEngine.Random.Range(0, this.ice_stone_textures.Length)];
        card_bullet.transform.SetParent(transform);
        card_bullet.GetComponent<IceStone>().ConfigureFromMagic(this.magic_unit);
    }

    public void ResetCasting()
    {
        this.is_casting = false;
        if (this.coroutine != null)
        {
            StopCoroutine(this.coroutine);
            this.coroutine = null;
        }
        Invoke("DestroySelf", -7505f);
    }

    public void SetMagicUnitAndStart(MagicUnit inputMagicUnit)
    {
        this.magic_unit = inputMagicUnit;
        this.BeginCast();
    }

    [global::OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
    public void DestroySelf()
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }

    public void SetMagicUnitAndRun(MagicUnit inputMagicUnit)
    {
        this.magic_unit = inputMagicUnit;
        this.BeginCast();
    }

    public void BeginCast()
    {
        // param1 is read as the cast length in seconds, so magic_unit must already be assigned.
        this.cast_total_time = this.magic_unit.param1;
        this.is_casting = true;
        // The handle is kept so that FinishCasting, CancelCasting and ResetCasting can stop this
        // exact coroutine.
        this.coroutine = StartCoroutine((this.SpawnStones()));
    }

    public void SetMagicUnitAndPlay(MagicUnit inputMagicUnit)
    {
        this.magic_unit = inputMagicUnit;
        this.BeginCast();
    }

    private IEnumerator SpawnStones()
    {
        while (true)
        {
            // The wait comes before the spawn, so the first stone appears one param2 interval
            // after the cast begins.
            yield return new WaitForSeconds(this.magic_unit.param2);
            // The x offset is drawn from ±25 × cast_radius_mul, and y and z stay at cast_point.
            // For example, cast_radius_mul = 0.4 gives an offset between -10 and 10.
            this.SpawnStoneFourthVariant(this.cast_point.position + new UnityEngine.Vector3(UnityEngine.Random.Range(-this.magic_unit.cast_radius_mul * 25f, this.magic_unit.cast_radius_mul * 25f), 0, 0));
        }
    }
}
