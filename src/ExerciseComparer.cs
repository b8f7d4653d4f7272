/*
 * Orders items in reverse, case-insensitive order by comparing y against x.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ExerciseComparer : IComparer {
	int IComparer.Compare(object x, object y) {
		return(new CaseInsensitiveComparer().Compare(y, x));
	}
}
