using UnityEngine;

public class BoardPiece : MonoBehaviour
{
	public int pieceNumber;
	public Tile currentTile;

	//Sound effects
	public AudioClip[] validMoveClips;

	public AudioSource validMoveSound;

	public AudioSource invalidMoveSound;

	//This is called when the player clicks on the piece
	public bool PieceSelected ()
	{
		//Don't attempt to select the piece if the piece is currently occupying the blank space
		if (currentTile == null)
			return false;

		//Check if the current tile is next to the blank space. This is done by confirming that the current tile has the same X or Y as the blank space. If not, exit
		if (this.transform.position.x != Controller.emptyPiece.transform.position.x &&
			this.transform.position.y != Controller.emptyPiece.transform.position.y)
		{
			//Play invvalid move animation and sound and return false
			currentTile.CallShake();
			invalidMoveSound.Play();
			return false;
		}

		//Check the direction to the blank space
		Vector3 dir = (Controller.emptyPiece.transform.position - this.transform.position);
		
		// Scales the direction to one board cell, so only the cell next to this piece is probed,
		// not the empty piece itself when it is further away.
		dir = dir.normalized * Controller.scaledBoardSize;
		
		//Search for the blank space using this direction and scaled board size
		Collider2D hit = Physics2D.OverlapCircle(this.transform.position + dir, 0.1f);
		
		//If we have hit the blank space, swap the data between the blank space and this piece. This includes setting the blank space to the original location of this piece, and setting this piece's current index to the blank space's circular array index.
		if (hit != null && hit.GetComponent<BoardPiece>() != null)
		{
			//Set and swap values between the blank space and this piece				
			hit.GetComponent<BoardPiece>().PieceSelected();
			hit.GetComponent<BoardPiece>().currentTile = currentTile;
			
			//Move the current tile to the new location, and then unassign the tile reference
			currentTile.Move(hit.GetComponent<BoardPiece>().transform.position);
			currentTile = null;
			
			//Set the blank space to this pieces position
			Controller.emptyPiece = this;
		}
		// The move sound plays even when no piece was found in the probed cell, and the method
		// still returns true.
		if (validMoveClips.Length > 0)
		{
			validMoveSound.clip = validMoveClips[Random.Range(0, validMoveClips.Length)];
			validMoveSound.Play();
		}
		//Return true
		return true;
	}
}
