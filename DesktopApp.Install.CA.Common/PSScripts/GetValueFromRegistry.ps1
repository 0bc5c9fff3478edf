# Prints the registry value ValueName of the key Path, or nothing when either is missing.
param(
    [string]$Path,
    [string]$ValueName
)

$key = Get-ItemProperty -Path $Path -Name $ValueName -ErrorAction SilentlyContinue
if ($null -ne $key) {
    $key.$ValueName
}
