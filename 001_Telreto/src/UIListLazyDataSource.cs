/*
 * Supplies a list's cell size, its item count, and indexed items, taking a Transform to recycle.
 */
using UnityEngine;

public interface UIListLazyDataSource {
	Vector3 GetCellSize();
	int GetListItemCount();
	Transform GetListItem( int idx , Transform recycle );
}
