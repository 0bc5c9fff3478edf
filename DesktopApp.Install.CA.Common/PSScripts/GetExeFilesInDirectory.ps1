# Prints the names of the .exe files directly in the folder Path, one a line.
param(
    [string]$Path
)

Get-ChildItem -LiteralPath $Path -Filter *.exe -File -ErrorAction SilentlyContinue | ForEach-Object { $_.Name }
